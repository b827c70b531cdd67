namespace Helpdesk.Domain.Entities.Customization
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("t_theme_element")]
    public class ThemeElement
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [Column("element_name")]
        public string elementName { get; set; }
        [Column("attribute_name")]
        public string attributeName { get; set; }
        [Column("display_title")]
        public string displayTitle { get; set; }
        [Column("attribute_value")]
        public string attributeValue { get; set; }
        [Column("attribute_default_value")]
        public string defaultValue { get; set; }
        [Column("attribute_addl_tags")]
        public string attributeAddlTags { get; set; }
    }
}
