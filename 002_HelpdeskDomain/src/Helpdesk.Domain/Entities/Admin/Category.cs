using System;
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
  /// Represents a IEntity that is mapped to the Category table.
  /// The table contains categories like network, Hardware, Applications, etc.
  /// </summary>
  [Serializable]  
  [Table("lt_category")]
  public class Category : IEntity
  {
    /// <summary>
    /// Gets or sets the unique identifier for a category.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [Key]
    [DisplayName("ID")]
    public int ID { get; set; }

    /// <summary>
    /// Gets or sets the text descripion for a category.
    /// </summary>
    [Column("code_desc")]
    [DisplayName("Description")]
    [Required(ErrorMessage = "Please enter the Category value")]
    public string codeDesc { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for a parent category for a category. 
    /// Category records following the LT_CATEGORIES record with category_id=0 will 
    /// always have the category_id set to zero and hence can be categorised as the 
    /// parent level categories.
    /// </summary>
    [Column("parent_id")]
    [ForeignKey("parentCategory")]
    [DisplayName("Parent Category")]
    public int? parentID { get; set; }

    /// <summary>
    /// Gets or sets the parent category.
    /// </summary>
    public virtual Category parentCategory { get; set; }

    /// <summary>
    /// Gets or sets the issues associated with this category.
    /// </summary>
    /// <value>The issues.</value>
    public virtual ICollection<Issue> issues { get; set; }

    /// <summary>
    /// Gets or sets the Knowledge Base Articles asociated to this category.
    /// </summary>
    /// <value>Knowledge Base Articles.</value>
    public virtual ICollection<KnowledgeBase> kbArticles { get; set; }

    public Category DeepCopy()
    {
      var other = new Category();
      other.ID = this.ID;
      other.codeDesc = this.codeDesc;
      other.parentID = this.parentID;
      return other;
    }

  }
}
