using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;
using Helpdesk.Domain.Entities.Issues;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Admin
{
  /// <summary>
  /// Represents a IEntity that is mapped to the Status table.
  /// <remarks>The table designates the status of an issue. 
  /// The states include pending,working,resolved and closed.</remarks>
  /// </summary>
  [Serializable]  
  [Table("lt_status")]
  public class IssueStatus : IEntity
  {
    /// <summary>
    /// Gets or sets the unique identifier of the status.
    /// </summary>
    [Key]
    [DisplayName("ID")]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int ID { get; set; }

    /// <summary>
    /// Gets or sets the description for the status.
    /// </summary>
    [Required(ErrorMessage = "Please enter the status value")]
    [Column("code_desc")]
    [DisplayName("Description")]
    public string codeDesc { get; set; }

    /// <summary>
    /// Gets or sets the issues with which this status is associated with.
    /// </summary>
    /// <value>The issues.</value>
    public virtual ICollection<Issue> issues { get; set; }

    public IssueStatus()
    {
      this.codeDesc = null;
    }
    public IssueStatus(int code, string desc)
    {
      this.ID = code;
      this.codeDesc = desc;
    }

    public IssueStatus DeepCopy()
    {
        var other = new IssueStatus();
        other.ID = this.ID;
        other.codeDesc = this.codeDesc;
        return other;
    }

  }
}
