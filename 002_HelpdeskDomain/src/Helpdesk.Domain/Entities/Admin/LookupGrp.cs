using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Helpdesk.Domain.Entities.Admin
{
    /// <summary>
    /// 
    /// Create below lt_lookup_grp table in database to test:
    /// CREATE TABLE [dbo].[lt_lookup_grp](
	///    [ID] [int] IDENTITY(1,1) NOT NULL,
	///    [grp_name] [varchar](100) NOT NULL,
	///    [grp_desc] [varchar](250) NOT NULL
    ///    ) ON [PRIMARY]
    ///
    /// GO
    /// </summary>
    [Table("lt_lookup_grp")]
    public class LookupGrp : Helpdesk.Domain.Abstract.IEntity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public int ID { get; set; }

        [Required(ErrorMessage = "Please enter the group name")]
        [Column("grp_name")]
        public string grpName { get; set; }
        
        [Column("grp_desc")]
        public string grpDesc { get; set; }

        public virtual ICollection<LookupList> groupMembers { get; set; }
    }
}
