using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;
using Helpdesk.Domain.Entities.Issues;
using System.ComponentModel;
using Helpdesk.Domain.Entities.KB;
using Helpdesk.Domain.Entities.Forums;

namespace Helpdesk.Domain.Entities.Admin
{
  /// <summary>
  /// Represents an IEntity implementation that is mapped to the AutoAssign table.
  /// </summary>
  [Table("t_auto_assign")]
  public class AutoAssign : IEntity
  {
    /// <summary>
    /// Gets or sets the unique identifier for an assignment to a cycle.
    /// </summary>
    [Key]
    [DisplayName("ID")]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int ID { get; set; }
    
    /// <summary>
    /// Gets or sets the unique identifier for a category.
    /// </summary>
    [Column("category_id")]
    [ForeignKey("category")]
    [Required(ErrorMessage = "Please enter the Category")]
    [DisplayName("Category")]
    public int categoryId { get; set; }

    /// <summary>
    /// Gets and sets the Category object.
    /// </summary>
    public Category category { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for an assignment type.
    /// </summary>
    [DisplayName("Assignment Type")]
    [Column("assignment_type_id")]
    [ForeignKey("assignmentType")]
    public int assignmentTypeId { get; set; }

    /// <summary>
    /// Gets and sets the AssignmentType object.
    /// </summary>
    public AssignmentType assignmentType { get; set; }

    /// <summary>
    /// Gets or sets maximum number of tickets an technician can get
    /// with this assignment.
    /// </summary>
    [DisplayName("Maximum Number of Tickets")]
    [Column("max_tickets")]
    public int maxTickets { get; set; }
    
    /// <summary>
    /// Gets or sets the unique identifier for a new cycle.
    /// </summary>
    [Column("current_cycle_id")]
    public Guid currentCycleId { get; set; }

    /// <summary>
    /// Gets or sets the bool value indicating whether this assignment is enabled or not.
    /// When true, the assignment is enabled to assign.
    /// </summary>
    [Column("is_enabled")]
    [DisplayName("Enabled?")]
    public bool isEnabled { get; set; }

    /// <summary>
    /// Gets the collection of ticket assignments made to technicians for
    /// the categories for which this assigment applies.
    /// </summary>
    public ICollection<AssignDetails> assignmentDetails { get; set; }
  }
}
