using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Abstract;
using System.ComponentModel;
using System;

namespace Helpdesk.Domain.Entities.Admin
{
  /// <summary>
  /// Represents an IEntity that is mapped to the Client table.
  /// </summary>
  [Serializable]  
  [Table("lt_client")]
  public class Client : IEntity
  {
    /// <summary>
    /// Gets or sets the unique identifier for a client.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    [DisplayName("ID")]
    public int ID { get; set; }
    
    /// <summary>
    /// Gets or sets the text describing the client name.
    /// </summary>
    [DisplayName("Client Name")]
    [Column("client_name")]
    [Required(ErrorMessage = "Please enter the name of the client")]
    public string clientName { get; set; }

    /// <summary>
    /// Gets or sets the client location.
    /// </summary>
    [Column("client_location")]
    [DisplayName("Location")]
    public string clientLocation { get; set; }

    /// <summary>
    /// Gets or sets the contact person name of the client.
    /// </summary>
    [DisplayName("Contact Person Name")]
    [Column("client_contact_pers")]
    public string clientContactPers { get; set; }

    /// <summary>
    /// Gets or sets the client emailid.
    /// </summary>
    [Column("email")]
    [DisplayName("Email")]
    public string clientEmail { get; set; }

    /// <summary>
    /// Gets or sets the client phone number.
    /// </summary>
    [DisplayName("Phone Number")]
    [Column("phone_num")]
    public string clientPhoneNum { get; set; }

    /// <summary>
    /// Gets the collection of all the project of the client.
    /// </summary>
    public virtual ICollection<Project> projects { get; set; }
    public virtual IList<Settings> settings { get; set; }

    public Client()
    {
        
    }

    public Client(int id, string name, string location, string contactPerson, string email, string phoneNum)
    {
        ID = id;
        clientName = name;
        clientLocation = location;
        clientContactPers = contactPerson;
        clientEmail = email;
        clientPhoneNum = phoneNum;
    }

    public Client DeepCopy()
    {
        var other = new Client();
        other.ID = this.ID;
        other.clientContactPers = this.clientContactPers;
        other.clientEmail = this.clientEmail;
        other.clientLocation = this.clientLocation;
        other.clientName = this.clientName;
        other.clientPhoneNum = this.clientPhoneNum;
        return other;
    }
  }
}
