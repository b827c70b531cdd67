using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Admin
{
  /// <summary>
  /// Represents an IEntity that is mapped to the ClientSetting table.
  /// </summary>
  [Table("lt_client_settings")]
  public class ClientSettings :  IEntity
  {
    /// <summary>
    /// Gets or sets the unique identifier for the client client setting.
    /// </summary>
    [DisplayName("ID")]
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int ID { get; set; }

    /// <summary>
    /// Gets the unique identifier for a client setting type.
    /// </summary>
    [ForeignKey("setting")]
    [Required]
    [Column("setting_id")]
    public virtual int settingId { get; set; }

    /// <summary>
    /// Gets or sets the text value for a client setting.
    /// </summary>
    [MaxLength(100)]
    [Column("setting_value")]
    public virtual string settingValue { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for a client.
    /// </summary>
    [Column("client_id")]
    [ForeignKey("client")]
    [Required]
    public virtual int clientId { get; set; }

    /// <summary>
    /// Gets the client object.
    /// </summary>
    public virtual Client client { get; set; }

    /// <summary>
    /// Gets the setting object.
    /// </summary>
    public virtual Settings setting { get; set; }

  }
}
