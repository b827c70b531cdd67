namespace Helpdesk.Domain.Entities.Admin
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Abstract;

    [Table("lt_settings")]
    public class Settings : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [MaxLength(100), Required, Column("code_name")]
        public virtual string codeName { get; set; }

        [Column("code_desc"), Required]
        public virtual string codeDesc { get; set; }

        [Column("display_order")]
        public virtual int displayOrder { get; set; }

        [Column("setting_type"), Required]
        public virtual string settingType { get; set; }

        [Column("lookup_table_name")]
        public virtual string lookupName { get; set; }

        [Column("default_value")]
        public virtual string defaultValue { get; set; }

        public virtual IList<Helpdesk.Domain.Entities.Admin.ClientSettings> clientSettings { get; set; }
    }
}
