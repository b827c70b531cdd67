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
  /// Represents a IEntity that is mapped to the Impact table.
  /// </summary>
  [Serializable]  
  [Table("lt_impact")]
  public class Impact : IEntity
  {
    /// <summary>
    /// Gets or sets the unique identifier for a impact.
    /// </summary>
    [DisplayName("ID")]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [Key]
    public int ID { get; set; }
    
    /// <summary>
    /// Gets or sets the text description for a impact.
    /// </summary>
    [Column("code_desc")]
    [Required(ErrorMessage = "Please enter the Impact value")]
    [DisplayName("Description")]
    public string codeDesc { get; set; }

    /// <summary>
    /// Gets or sets the issues with which thsi Impact is associated with.
    /// </summary>
    /// <value>The issues.</value>
    public virtual ICollection<Issue> issues { get; set; }

    public Impact()
    {
      this.codeDesc = null;
    }
    public Impact(int code, string desc)
    {
      this.ID = code;
      this.codeDesc = desc;
    }

    public Impact DeepCopy()
    {
        var other = new Impact();
        other.ID = this.ID;
        other.codeDesc = this.codeDesc;
        return other;
    }

  }
}
