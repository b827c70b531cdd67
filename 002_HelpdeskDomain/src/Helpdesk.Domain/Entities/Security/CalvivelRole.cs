/*
 * Maps one row of the webpages_roles table: a database-generated integer key, a required role name
 * of at most 100 characters, and the role's users.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Helpdesk.Domain.Entities.Security
{
    [Table("webpages_roles")]
    public class CalvivelRole
    {

        [Column("roleid")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public virtual int roleId { get; set; }

        [MaxLength(100)]
        [Column("rolename")]
        [Required]
        public virtual string roleName { get; set; }

        /// <summary>
        /// Users that hold this role; this property carries no mapping attribute of its own.
        /// </summary>
        public virtual ICollection<CalvivelUser> users { get; set; }

    }

}
