using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.Domain.Entities.Security
{
    /// <summary>
    /// Represents a user of the helpdesk. The column names are the ones that
    /// WebSecurity.CreateUserAndAccount is given.
    /// </summary>
    [Table("t_user")]
    public class CalvivelUser
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual int userId { get; set; }

        [Required]
        [MaxLength(100)]
        [DisplayName("User Name")]
        public virtual string userName { get; set; }

        [DisplayName("Email")]
        public virtual string email { get; set; }

        [DisplayName("First Name")]
        public virtual string firstName { get; set; }

        [DisplayName("Last Name")]
        public virtual string lastName { get; set; }

        [Column("phone")]
        [DisplayName("Phone")]
        public virtual string phoneNumber { get; set; }

        [Column("personnelNumber")]
        [DisplayName("Employee ID")]
        public virtual string employeeId { get; set; }

        public virtual string emailSMSGateway { get; set; }

        [DisplayName("Job Title")]
        public virtual string jobTitle { get; set; }

        public virtual bool activeUser { get; set; }

        public virtual bool available { get; set; }

        public virtual bool isRequestApprover { get; set; }

        public virtual int clientId { get; set; }

        [ForeignKey("project")]
        public virtual int? projectId { get; set; }

        [ForeignKey("department")]
        public virtual int? deptno { get; set; }

        public virtual int? personnelGroup { get; set; }

        public virtual Client client { get; set; }

        public virtual Project project { get; set; }

        [InverseProperty("employees")]
        public virtual Department department { get; set; }

        public virtual ICollection<CalvivelRole> roles { get; set; }

        public bool IsInRole(string roleName)
        {
            return roles != null && roles.Any(r => r.roleName == roleName);
        }
    }
}
