using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.Issues
{
    /***
    To create the database:

    CREATE TABLE [dbo].[t_attachments](
	    [ID] [int] IDENTITY(1,1) NOT NULL,
	    [issue_id] [int] NULL,
	    [attachment] [varbinary](max) NOT NULL,
	    [attach_desc] [varchar](100) NULL,
	    [attach_filename] [varchar](250) NOT NULL,
	    [attach_mimetype] [varchar](100) NULL,
	    [last_update_date] [datetime] NULL
    ) ON [PRIMARY]

    GO
    ***/

    [Table("t_attachments")]
    public class Attachment : Helpdesk.Domain.Abstract.IEntity
    {
        /// <summary>
        /// Initializes a new attachment object instance
        /// </summary>
        public Attachment()
        {
        }

        /// <summary>
        /// Initializes a new attachment object instance
        /// </summary>
        /// <param name="attachID">Represents the ID of the attachment</param>
        /// <param name="attach">Provides the data of the attachment</param>
        public Attachment(int attachID, byte[] attach)
        {
            ID = attachID;
            attachment = attach;
        }


        /// <summary>
        /// Initializes a new attachment object instance
        /// </summary>
        /// <param name="attachID">Represents the ID of the attachment</param>
        /// <param name="attach">Provides the data of the attachment</param>
        /// <param name="desc">Provides the description of the attachment</param>
        /// <param name="fname">Provides the filename of the attachment</param>
        /// <param name="mimetype">Provides the mimetype of the attachment</param>
        public Attachment(int attachID, byte[] attach, string desc, string fname, string mimetype, DateTime lastUpdate)
        {
            ID = attachID;
            attachment = attach;
            attachDesc = desc;
            attachFilename = fname;
            attachMimetype = mimetype;
            attachLastUpdate = lastUpdate;
        }

         
        #region "Properties"

        /// <summary>
        /// Represents the ID of the attachment
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        public int ID { get; set; }


        /// <summary>
        /// Represents the ID of the issue to which the attachment belongs
        /// </summary>
        [Column("issue_id")]
        [ForeignKey("issue")]
        public virtual int? issueId { get; set; }


        /// <summary>
        /// Represents the ID of the knowledge to which the attachment belongs
        /// </summary>
        [ForeignKey("knowledgeBase")]
        [Column("knowledge_base_id")]
        public virtual int? knowledgeBaseId { get; set; }

        
        /// <summary>
        /// Represents the attachment data in a byte array
        /// </summary>
        [Required(ErrorMessage="Please specify the attachment")]
        public byte[] attachment { get; set; }


        /// <summary>
        /// Represents the description of the attachment
        /// </summary>
        [Column("attach_desc")]
        [DisplayName("Description")]
        [MaxLength(100)]
        public string attachDesc { get; set; }


        /// <summary>
        /// Represents the filename of the attachment
        /// </summary>
        [Column("attach_filename")]
        [DisplayName("Filename")]
        [MaxLength(250)]
        public string attachFilename { get; set; }


        /// <summary>
        /// Represents the mimetype of the attachment
        /// </summary>
        [Column("attach_mimetype")]
        [DisplayName("Mimetype")]
        [MaxLength(100)]
        public string attachMimetype { get; set; }


        /// <summary>
        /// Represents the last updated date of the attachment
        /// </summary>
        [Column("last_update_date")]
        public DateTime? attachLastUpdate { get; set; }


        public virtual Issue issue { get; set; }
        public virtual Helpdesk.Domain.Entities.KB.KnowledgeBase knowledgeBase { get; set; }

        #endregion "Properties"
    }
}
