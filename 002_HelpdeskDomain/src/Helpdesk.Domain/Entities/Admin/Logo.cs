using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Admin
{
  /// <summary>
  /// Represents a IEntity that is mapped to the LogoFiles table.
  /// </summary>
  [Table("lt_logo")]
  public class Logo : IEntity
  {
    /// <summary>
    /// Gets or sets the unique identifier for a logo file.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [DisplayName("ID")]
    public int ID { get; set; }
    
    /// <summary>
    /// Gets or sets the bytes of the file.
    /// </summary>
    [Required(ErrorMessage = "Please select a logo file")]
    [Column("logo_file")]
    public byte[] logoFile { get; set; }

    /// <summary>
    /// Gets or sets the description of the logo file.
    /// </summary>
    [MaxLength(100)]
    [DisplayName("Description")]
    [Column("file_desc")]
    public string fileDesc { get; set; }

    /// <summary>
    /// Gets or sets the name of the logo file.
    /// </summary>
    [Column("file_name")]
    [DisplayName("Filename")]
    [MaxLength(250)]
    public string fileName { get; set; }

    /// <summary>
    /// Gets or sets the mimetype of the logo file.
    /// </summary>
    [Column("mimetype")]
    [MaxLength(100)]
    [DisplayName("Mimetype")]
    public string mimetype { get; set; }
  }
}
