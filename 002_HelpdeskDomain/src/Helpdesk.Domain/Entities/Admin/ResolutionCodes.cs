using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;
using Helpdesk.Domain.Entities.Issues;
using System.ComponentModel;
using System;

namespace Helpdesk.Domain.Entities.Admin
{
  /// <summary>
  /// Represents a IEntity that is mapped to the ResolutionCodes table.
  /// </summary>
  [Serializable]
  [Table("lt_resolution_code")]
  public class ResolutionCodes : IEntity
  {
    /// <summary>
    /// Gets or sets the unique identifier for a resolution code.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [DisplayName("ID")]
    public int ID { get; set; }
    
    /// <summary>
    /// Gets or sets the text description for a ResolutionCodes
    /// </summary>
    [Required(ErrorMessage = "Please enter the Resolution Code")]
    [DisplayName("Description")]
    [Column("code_desc")]
    public string codeDesc { get; set; }

    /// <summary>
    /// Gets or sets the issues with which this resolution code is associated with.
    /// </summary>
    /// <value>The issues.</value>
    public virtual ICollection<Issue> issues { get; set; }

    public ResolutionCodes DeepCopy()
    {
        var other = new ResolutionCodes();
        other.ID = this.ID;
        other.codeDesc = this.codeDesc;
        return other;
    }

  }
}
