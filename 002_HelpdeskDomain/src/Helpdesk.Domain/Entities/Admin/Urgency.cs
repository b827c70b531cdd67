using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Admin
{
    /// <summary>
    /// 
    /// Required database table create script 
    /// 
    /// CREATE TABLE [dbo].[lt_urgency](
    ///   [ID] [int] IDENTITY(1,1) NOT NULL,
    ///   [code_desc] [varchar](50) NOT NULL
    ///  ) ON [PRIMARY]
    /// 
    /// GO
    /// </summary>
    [Serializable]
    [Table("lt_urgency")]
    public class Urgency : Helpdesk.Domain.Abstract.IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        public int ID { get; set; }
        
        [Column("code_desc")]
        [Required(ErrorMessage="Please enter the Urgency value")]
        [DisplayName("Description")]
        public string codeDesc { get; set; }

        /// <summary>
        /// Initializes a new urgency object instance
        /// </summary>
        public Urgency()
        {
            this.codeDesc = null;
        }

        /// <summary>
        /// Initializes a new urgency object instance
        /// </summary>
        /// <param name="id">Represents the ID of the urgency object instance</param>
        /// <param name="desc">Represents the value of the urgency object instance</param>
        public Urgency(int id, string desc)
        {
            ID = id;
            codeDesc = desc;
        }

        /// <summary>
        /// Performs a deep copy of the invoking urgency object instance
        /// </summary>
        /// <returns>Returns a copy the invoking urgency object instance</returns>
        public Urgency DeepCopy()
        {
            return new Urgency() { ID = this.ID, codeDesc = this.codeDesc };
        }
    }


}
