using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;
using Helpdesk.Domain.Entities.Forums;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Admin
{
  /// <summary>
  /// Represents a IEntity that is mapped to the ForumCategory table.
  /// </summary>
  [Serializable]
  [Table("lt_forum_category")]
  public class ForumCategory : IEntity
  {
    /// <summary>
    /// Gets or sets the unique identifier for a forum category.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [DisplayName("ID")]
    public int ID { get; set; }

    /// <summary>
    /// Gets or sets the forum category name.
    /// </summary>
    [Column("forum_name")]
    [DisplayName("Forum Name")]
    [MaxLength(100)]
    [Required(ErrorMessage="Please enter the forum name")]
    public string forumName { get; set; }

    /// <summary>
    /// Gets or sets the description of the forum category.
    /// </summary>
    [DisplayName("Description")]
    [Required(ErrorMessage="Please enter the forum category description")]
    [Column("forum_desc")]
    [MaxLength(1000)]
    public string forumDesc { get; set; }

    /// <summary>
    /// Gets a collection of forum thread that belong to this category.
    /// </summary>
    public virtual ICollection<ForumThread> threads { get; set; }
  }
}
