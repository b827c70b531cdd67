/*
 * Prepares a forum thread page. Constructing it adds one view to the thread, saves that, and then
 * sets up a blank reply.
 */
using System.Web;
using Helpdesk.Domain.Entities.Forums;
using Helpdesk.Domain.Entities;

namespace Helpdesk.WebUI.ViewModels
{
    public class ForumViewModel
    {
        public ForumThread forumThread { get; private set; }
        public ForumMessage message { get; set; }
        public ForumViewModel(ForumThread thread, MinoZoDB db)
        {
            forumThread = thread;
            forumThread.numberView = forumThread.numberView+1;
            db.SaveChanges();
             // Only threadId is set, tying the reply to this thread.
             message = new ForumMessage
            {
                threadId = thread.ID
            };
        }
    }
}
