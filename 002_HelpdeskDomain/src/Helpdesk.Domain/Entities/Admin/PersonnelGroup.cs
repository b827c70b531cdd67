using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;

namespace Helpdesk.Domain.Entities.Admin
{
  /// <summary>
  /// The PersonnelGroup class maps to the PersonnelGroup ROWTYPE. PersonnelGroup
  /// are the groups of technicians.
  /// </summary>
  [Table("lt_personnel_grp")]
  public class PersonnelGroup : IEntity
  {
    /// <summary>
    /// Gets or sets the unique record number for a PersonnelGroup.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [DisplayName("ID")]
    public int ID { get; set; }

    /// <summary>
    /// Gets or sets the name of a PersonnelGroup.
    /// </summary>
    [Required(ErrorMessage = "Please enter the group name")]
    [DisplayName("Group Name")]
    [Column("group_name")]
    public virtual string groupName { get; set; }

    /// <summary>
    /// Gets or sets the email-id of the personnel group.
    /// </summary>
    [Column("group_email")]
    [DisplayName("Group Email-id")]
    public virtual string groupEmail { get; set; }

    /// <summary>
    /// Gets or sets the cost of this personnel group.
    /// </summary>
    [Column("cost_per_day")]
    [DisplayName("Cost Per Day")]
    public virtual decimal? costPerDay { get; set; }
  }
}
