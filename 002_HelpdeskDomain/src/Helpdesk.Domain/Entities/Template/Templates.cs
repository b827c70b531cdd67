using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.Domain.Entities.Template
{
    /// <summary>
    /// Represents a template that a new ticket can be filled from.
    /// </summary>
    [Table("t_templates")]
    public class Templates : Helpdesk.Domain.Abstract.IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [Column("template_name")]
        [DisplayName("Template Name")]
        public virtual string templateName { get; set; }

        [Column("template_summary")]
        public virtual string templateSummary { get; set; }

        [Column("template_desc")]
        public virtual string templateDesc { get; set; }

        [Column("status_id")]
        public virtual int statusId { get; set; }

        [Column("priority_id")]
        public virtual int priorityId { get; set; }

        [Column("urgency_id")]
        public virtual int urgencyId { get; set; }

        [Column("impact_id")]
        public virtual int impactId { get; set; }

        [Column("category_id")]
        public virtual int categoryId { get; set; }

        [Column("sub_category_id")]
        public virtual int subCategoryId { get; set; }

        [Column("service_type_id")]
        public virtual int serviceTypeId { get; set; }

        [Column("assigned_to")]
        public virtual int? assignedTo { get; set; }

        [Column("ticket_type")]
        [ForeignKey("ticketType")]
        public virtual int ticketTypeId { get; set; }

        public virtual TicketType ticketType { get; set; }
    }
}
