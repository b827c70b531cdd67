using System.Data.Entity;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;

namespace Helpdesk.Domain.Entities.Admin
{
  /// <summary>
  /// Represents a IEntity that is mapped to the ArchivePref table.
  /// </summary>
  [Table("lt_archive_pref")]
  public class ArchivePref : IEntity
  {
    /// <summary>
    /// Gets or sets the unique identifier for an archive preference.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [Key]
    [DisplayName("ID")]
    public int ID { get; set; }

    public string archiveType { get; set; }

    [DisplayName("Archive?")]
    public bool isArchive { get; set; }

    [DisplayName("Number of days to wait for archiving")]
    public int archiveDays { get; set; }
  }
}
