namespace Helpdesk.WebUI.ViewModels
{
    /// <summary>
    /// An id and a name for a drop-down list; the properties carry the names AssigneeViewModel's SelectList binds to.
    /// </summary>
    public class IdNamePair<TId, TName>
    {
        public IdNamePair(TId id, TName name)
        {
            userId = id;
            userName = name;
        }

        public TId userId { get; private set; }
        public TName userName { get; private set; }
    }
}
