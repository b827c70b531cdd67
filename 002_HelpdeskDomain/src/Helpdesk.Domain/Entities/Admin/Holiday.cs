using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Admin
{
    /// <summary>
    /// Represents an IEntity mapped to Holiday table.
    /// </summary>
    [Table("lt_holiday")]
    public class Holiday : IEntity
    {
        /// <summary>
        /// Gets or sets the unique identifier for a holiday.
        /// </summary>
        [DisplayName("ID")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual int ID { get; set; }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        public virtual DateTime date { get; set; }
    }
}
