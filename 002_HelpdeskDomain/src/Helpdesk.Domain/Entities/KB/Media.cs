/*
 * Maps one uploaded file to a row of t_media, holding its bytes in mediaFile together with a short
 * description, the file name and the mime type, while the database assigns ID on insert.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Helpdesk.Domain.Entities.Issues;

namespace Helpdesk.Domain.Entities.KB
{
    [Table("t_media")]
    public class Media : Helpdesk.Domain.Abstract.IEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [DisplayName("ID")]
        public int ID { get; set; }

        /// <summary>
        /// Required rejects only null for a byte array, so an empty array still passes validation.
        /// </summary>
        [Required(ErrorMessage = "Please specify the attachment")]
        [Column("media_file")]
        public byte[] mediaFile { get; set; }

        [Column("file_desc")]
        [MaxLength(100)]
        [DisplayName("Description")]
        public string fileDesc { get; set; }

        [Column("file_name")]
        [DisplayName("Filename")]
        [MaxLength(250)]
        public string fileName { get; set; }

        [Column("mimetype")]
        [MaxLength(100)]
        [DisplayName("Mimetype")]
        public string mimetype { get; set; }


    }
}
