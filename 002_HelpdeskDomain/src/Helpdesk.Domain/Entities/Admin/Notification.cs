using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;


namespace Helpdesk.Domain.Entities.Admin
{
    /// <summary>
    /// 
    /// Create below t_notification table in database to test:
    /// 
	/// CREATE TABLE [dbo].[t_notification](
	///	[ID] [int] IDENTITY(1,1) NOT NULL,
	///	[name] [varchar](50) NOT NULL,
	///	[summary] [varchar](500) NOT NULL,
	///	[detail] [varchar](max) NOT NULL,
	///	[notif_type] [varchar](20) NULL,
	///	[publish_on_client_site] [bit] NOT NULL,
	///	[start_date] [datetime] NULL,
	///	[expiry_date] [datetime] NULL
	///	) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]
	///
	/// GO
    /// </summary>
    [Table("t_notification")]
    public class Notification : Helpdesk.Domain.Abstract.IEntity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        [Key]
        public int ID { get; set; }

        [MaxLength(50)]
        [DisplayName("Name")]
        [Required]
        public virtual string name { get; set; }

        [DisplayName("Summary")]
        [Required]
        public virtual string summary { get; set; }

        [DisplayName("Details")]
        [Required]
        public virtual string detail { get; set; }

        [Column("notif_type")]
        [DisplayName("Notification Type")]
        public virtual string notifType { get; set; }

        [Column("publish_on_client_site")]
        [DisplayName("Publish On Client Site")]
        public virtual bool publishOnClientSite { get; set; }

        [Column("start_date")]
        [DisplayName("Start Date")]
        public virtual DateTime? startDate { get; set; }


        [Column("expiry_date")]
        [DisplayName("Expiry Date")]
        public virtual DateTime? expiryDate { get; set; }

    }
}
