using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Admin
{
    /// <summary>
    /// For testing, create the following database table:
    /// 
    /// CREATE TABLE [dbo].[lt_project](
	///    [ID] [int] IDENTITY(1,1) NOT NULL,
	///    [project_name] [varchar](100) NULL,
	///    [project_code] [varchar](50) NULL,
	///    [project_desc] [varchar](250) NULL,
	///    [client_id] [int] NULL,
	///    [start_date] [datetime] NULL,
	///    [end_date] [datetime] NULL) ON [PRIMARY]
    ///    GO
    ///    
    /// ALTER TABLE [dbo].[lt_project] WITH CHECK ADD CONSTRAINT [FK_lt_project_lt_client] FOREIGN KEY([client_id])
    /// REFERENCES [dbo].[lt_client] ([ID])
    /// GO
    ///  ALTER TABLE [dbo].[lt_project] CHECK CONSTRAINT [FK_lt_project_lt_client]
    /// GO
    /// 
    /// </summary>
    [Serializable]
    [Table("lt_project")]
    public class Project: Helpdesk.Domain.Abstract.IEntity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [DisplayName("ID")]
        public int ID { get; set; }

        [Required(ErrorMessage="Please enter the project name")]
        [Column("project_name")]
        [DisplayName("Project Name")]
        public string projectName { get; set; }

        [Column("project_code")]
        [DisplayName("Project Code")]
        [Required(ErrorMessage="Please enter the project code")]
        public string projectCode { get; set; }
        
        [Column("project_desc")]
        [DisplayName("Description")]
        public string projectDesc { get; set; }
                
        [ForeignKey("client")]
        [Column("client_id")]
        [DisplayName("Client")]
        public int clientID { get; set; }

        [Column("start_date")]
        [DisplayName("Project Start Date")]
        public DateTime? startDate { get; set; }
        
        [Column("end_date")]
        [DisplayName("Project End Date")]
        public DateTime? endDate { get; set; }

        /// <summary>
        /// Gets or sets the issues which are related to this project
        /// </summary>
        public virtual ICollection<Helpdesk.Domain.Entities.Issues.Issue> issues { get; set;}
        public virtual Client client { get; set; }
		
		public Project DeepCopy()
        {
            return new Project() { 
                                        ID = this.ID, 
                                        clientID = this.clientID,
                                        projectCode = this.projectCode,
                                        endDate = this.endDate,
                                        projectDesc = this.projectDesc,
                                        startDate = this.startDate,
                                        projectName = this.projectName
                                      };
        }
    }


}
