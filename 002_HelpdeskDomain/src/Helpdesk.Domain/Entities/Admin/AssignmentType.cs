using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Admin
{
  /// <summary>
  /// Represents a IEntity that is mapped to AssignmentType table.
  /// </summary>
  [Table("lt_assignment_type")]
  public class AssignmentType : IEntity
  {
    /// <summary>
    /// Gets or sets the unique identifier for an assignment type.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [Key]
    [DisplayName("ID")]
    public int ID { get; set; }
    
    /// <summary>
    /// Gets or sets the text description for an assignment type.
    /// </summary>
    [Required(ErrorMessage="Please enter the status value")]
    [Column("code_desc")]
    [DisplayName("Description")]
    public string codeDesc { get; set; }
  }
}
