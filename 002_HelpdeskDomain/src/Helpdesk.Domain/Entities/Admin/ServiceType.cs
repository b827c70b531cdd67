using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Admin
{
    /// <summary>
    /// Required database table create script for testing application:
    /// 
    /// CREATE TABLE [dbo].[lt_service_type](
	///     [ID] [int] IDENTITY(1,1) NOT NULL,
	///     [code_desc] [varchar](50) NOT NULL
    /// ) ON [PRIMARY]
    /// 
    /// GO
    /// </summary>
    [Serializable]
    [Table("lt_service_type")]
    public class ServiceType: Helpdesk.Domain.Abstract.IEntity
    {
        [Key]
        [DisplayName("ID")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }

        [Column("code_desc")]
        [Required(ErrorMessage="Please enter the Service Type value")]
        [DisplayName("Description")]
        public string codeDesc { get; set; }

        /// <summary>
        /// Gets or sets the issues which are related to this service type
        /// </summary>
        public virtual ICollection<Helpdesk.Domain.Entities.Issues.Issue> issues { get; set; }

        /// <summary>
        /// Initializes a new service type object instance
        /// </summary>
        public ServiceType()
        {
            this.codeDesc = null;
        }

        /// <summary>
        /// Initializes a new service type object instance
        /// </summary>
        /// <param name="id">Represents the ID of the service type object instance</param>
        /// <param name="desc">Represents the value of the service type object instance</param>
        public ServiceType(int id, string desc)
        {
            ID = id;
            codeDesc = desc;
        }

        /// <summary>
        /// Performs a deep copy of the invoking service type object
        /// </summary>
        /// <returns>Returns a copy of the service type object</returns>
        public ServiceType DeepCopy()
        {
            return new ServiceType() { ID = this.ID, codeDesc = this.codeDesc };
        }

    }


}
