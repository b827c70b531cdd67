namespace Helpdesk.Domain.Entities.Admin
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Helpdesk.Domain.Abstract;

    [Table("lt_working_hours")]
    public class WorkingHours : IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        public virtual int ID { get; set; }

        public virtual TimeSpan startTime { get; set; }

        public virtual TimeSpan endTime { get; set; }
    }
}
