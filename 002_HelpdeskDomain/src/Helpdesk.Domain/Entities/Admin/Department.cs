using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;
using Helpdesk.Domain.Entities.Security;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Admin
{
  /// <summary>
  /// Represents a IEntity that is mapped to the Department table.
  /// </summary>
  [Table("lt_dept")]
  public class Department : IEntity
  {
    /// <summary>
    /// Gets or sets the unique identifier for a department.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [DisplayName("ID")]
    [Key]
    public int ID { get; set; }
    
    /// <summary>
    /// Gets or sets the department name.
    /// </summary>
    [DisplayName("Name")]
    [Required(ErrorMessage = "Please enter the department name")]
    [Column("dept_name")]
    public string deptName { get; set; }

    /// <summary>
    /// Gets or sets the location of the department.
    /// </summary>
    [DisplayName("location")]
    public string location {get; set;}

    /// <summary>
    /// Gets a collection of employees that work in the department.
    /// </summary>
    public virtual ICollection<CalvivelUser> employees { get; set; }
  }
}
