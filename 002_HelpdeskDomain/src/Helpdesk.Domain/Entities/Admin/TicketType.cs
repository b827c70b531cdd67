namespace Helpdesk.Domain.Entities.Admin
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;
    using Helpdesk.Domain.Entities.Issues;

    [Serializable]
    [Table("lt_ticket_type")]
    public class TicketType : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        public int ID { get; set; }

        [Column("code_desc"), DisplayName("Description"),
        Required(ErrorMessage = "Please enter the Service Type value")]
        public string codeDesc { get; set; }

        public virtual ICollection<Issue> issues { get; set; }

        public TicketType DeepCopy()
        {
            return new TicketType
            {
                ID = this.ID,
                codeDesc=this.codeDesc
            };
        }
    }
}
