namespace Helpdesk.Domain.Abstract
{
  /// <summary>
  /// Represents an entity that is identified by an integer ID.
  /// </summary>
  public interface IEntity
  {
    int ID { get; }
  }
}
