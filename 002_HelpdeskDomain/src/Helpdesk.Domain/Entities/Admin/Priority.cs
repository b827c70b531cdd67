using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Admin
{
    /// <summary>
    /// 
    /// Required database table create script 
    /// 
    /// CREATE TABLE [dbo].[lt_priority](
	///   [ID] [int] IDENTITY(1,1) NOT NULL,
	///   [code_desc] [varchar](50) NOT NULL
    /// ) ON [PRIMARY]
    /// 
    /// GO
    /// </summary>
    [Serializable]
    [Table("lt_priority")]
    public class Priority : Helpdesk.Domain.Abstract.IEntity
    {
        [DisplayName("ID")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }
        
        [Column("code_desc")]
        [DisplayName("Description")]
        [Required(ErrorMessage="Please specify the priority value")]
        public string codeDesc { get; set; }

        /// <summary>
        /// Gets or sets the issues which are related to this priority
        /// </summary>
        public virtual ICollection<Helpdesk.Domain.Entities.Issues.Issue> issues { get; set; }

        /// <summary>
        /// Initializes a new priority object instance
        /// </summary>
        public Priority()
        {
            this.codeDesc = null;
        }

        /// <summary>
        /// Initializes a new priority object instance
        /// </summary>
        /// <param name="id">Represents the ID of the Priority object</param>
        /// <param name="desc">Provides the Description of the priority object</param>
        public Priority(int id, string desc)
        {
            ID = id;
            codeDesc = desc;
        }

        /// <summary>
        /// Performs a deep copy of the invoking priority object.
        /// </summary>
        /// <returns>Returns a copy of the Priority object.</returns>
        public Priority DeepCopy()
        {
            return new Priority() { ID = this.ID, codeDesc = this.codeDesc };
        }

    }


}
