using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Admin
{
    /// <summary>
    /// 
    /// Create below lt_lookup_list table in database to test:
    ///
    /// CREATE TABLE [dbo].[lt_lookup_list](
	///    [ID] [int] IDENTITY(1,1) NOT NULL,
	///    [lookup_desc] [varchar](50) NOT NULL,
	///    [area_name] [varchar](50) NULL,
	///    [controller_name] [varchar](50) NULL,
	///    [action_name] [varchar](50) NULL,
	///    [icon_name] [varchar](100) NULL,
	///    [icon_file] [varbinary](max) NULL,
	///    [mimetype] varchar(100) NULL,
	///    [grp_id] [int] NOT NULL
    ///    ) ON [PRIMARY]
    /// GO
    /// 
    /// Add the following relationship constraint:
    ///
    /// ALTER TABLE [dbo].[lt_lookup_list]  WITH NOCHECK ADD  CONSTRAINT [FK_lookup_grp_lookupList] FOREIGN KEY([grp_id])
    /// REFERENCES [dbo].[lt_lookup_grp] ([ID])
    /// GO
    /// </summary>
    [Table("lt_lookup_list")]
    public class LookupList : Helpdesk.Domain.Abstract.IEntity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public int ID { get; set; }
        
        [Required(ErrorMessage = "Please enter the lookup description")]
        [Column("lookup_desc")]
        public string lookupDesc { get; set; }
        
        [Column("area_name")]
        [DefaultValue("Admin")]
        public string areaName { get; set; }
        
        [Required(ErrorMessage = "Please enter the controller name")]
        [Column("controller_name")]
        public string controllerName { get; set; }
        
        [Required(ErrorMessage = "Please enter the controller action method name ")]
        [Column("action_name")]
        public string actionName { get; set; }
        
        [Column("icon_name")]
        public string iconName { get; set; }
        
        [Column("icon_file")]
        public byte[] iconFile { get; set; }

        public string mimetype { get; set; }


        [Required(ErrorMessage = "Please enter the related group name")]        
        [Column("grp_id")]
        [ForeignKey("lookupGrp")]
        public int grpId { get; set; }

        public virtual LookupGrp lookupGrp { get; set; }
    }
}
