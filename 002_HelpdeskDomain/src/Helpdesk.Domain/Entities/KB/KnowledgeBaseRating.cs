using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;

namespace Helpdesk.Domain.Entities.KB
{
    /// <summary>
    ///
    /// CREATE TABLE [dbo].[t_knowledgebase_rating](
    ///[ID] [int] IDENTITY(1,1) NOT NULL,
    ///[kb_id] [int] NOT NULL,
    ///[rating] [int] NOT NULL,
    ///[total_raters] [int] NOT NULL
    ///) ON [PRIMARY]
    /// GO
    ///
    ///ALTER TABLE [dbo].[t_knowledgebase_rating] ADD  CONSTRAINT [DF__t_knowled__total__7A37BA9E]  DEFAULT ((0)) FOR [total_raters]
    ///GO
    ///ALTER TABLE [dbo].[t_knowledgebase_rating]  WITH CHECK ADD  CONSTRAINT [FK__t_knowled__kb_id__1B9DF072] FOREIGN KEY([kb_id])
    ///REFERENCES [dbo].[t_knowledgebase] ([ID])
    ///GO
    ///ALTER TABLE [dbo].[t_knowledgebase_rating] CHECK CONSTRAINT [FK__t_knowled__kb_id__1B9DF072]
    ///GO
    /// </summary>
    [Table("t_knowledgebase_rating")]
    public class KnowledgeBaseRating : Helpdesk.Domain.Abstract.IEntity
    {
        [DisplayName("ID")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public int ID { get; set; }

        [Column("kb_id")]
        [Required]
        public int kbID { get; set; }

        [Required]
        public int rating { get; set; }

        [Column("total_raters")]
        public int totalRaters { get; set; }
    }
}
