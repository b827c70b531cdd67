using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;
using System.ComponentModel;
using Helpdesk.Domain.Entities.Security;

namespace Helpdesk.Domain.Entities.Admin
{
  /// <summary>
  /// This table is used to store the assignment details for the currently
  /// running cycle and the completed cycle.
  /// Represents a IEntity that is mapped to the AssignDetails table. 
  /// </summary>
  [Table("t_assign_details")]
  public class AssignDetails : IEntity
  {
    /// <summary>
    /// Gets or sets the unique identifier for an assignment detail.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [DisplayName("ID")]
    public int ID { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the parent assignment.
    /// </summary>
    [ForeignKey("parentAssignment")]
    [Column("parent_assign_id")]
    public int parentAssignID { get; set; }

    /// <summary>
    /// Gets the parent Assignment object.
    /// </summary>
    public AutoAssign parentAssignment { get; set; }
    
    /// <summary>
    /// Gets or sets the unique identifier for a technician.
    /// </summary>
    [ForeignKey("technician")]
    [Column("technician_id")]
    public int technicianID { get; set; }

      /// <summary>
      /// Gets the technician object.
      /// </summary>
    public CalvivelUser technician { get; set; }
    
    /// <summary>
    /// Gets or sets the boolean value indicating whether the technician
    /// is available to accept more tickets. When true, the technician is available.
    /// </summary>
    [DefaultValue(true)]
    public bool available { get; set; } = true;
    
    /// <summary>
    /// Gets or sets the unique identifier for a cycle.
    /// </summary>
    [Column("curr_cycle_id")]
    public Guid currentCycleID { get; set; }

    /// <summary>
    /// Gets or sets the number of tickets the technician has in the current cycle.
    /// </summary>
    [Column("no_of_tickets")]
    public int numberOfTickets { get; set; }

  }
}
