using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Helpdesk.Domain.Entities.Admin
{
    /// <summary>
    /// 
    /// Required database table create script 
    /// 
    /// 
    /// CREATE TABLE [dbo].[lt_report_type](
    /// [ID] [int] IDENTITY(1,1) NOT NULL,
    /// [code_desc] [varchar](50) NOT NULL
    /// ) ON [PRIMARY]
    /// 
    /// GO
    /// </summary>
    [Table("lt_report_type")]
    public class ReportType: Helpdesk.Domain.Abstract.IEntity
    { 
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public int ID { get; set; }

        [Column("code_desc")]
        [Required(ErrorMessage="Please enter the Report Type")]
        public string codeDesc { get; set; }

        /// <summary>
        ///  Initializes a new report type object instance
        /// </summary>
        public ReportType()
        {
            this.codeDesc = null;
        }

        /// <summary>
        /// Initializes a new report type object instance
        /// </summary>
        /// <param name="id">Represents the ID of the report type object instance</param>
        /// <param name="desc">Represents the value of the report type object instance</param>
        public ReportType(int id, string desc)
        {
            ID = id;
            codeDesc = desc;
        }
    }
}
