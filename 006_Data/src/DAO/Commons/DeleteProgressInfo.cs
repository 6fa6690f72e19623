/*
 * Holds an immutable status message and percentage for delete progress.
 */
namespace Data.DAO.Commons
{
   /// <summary>
   /// Nothing here limits Percentage to any range.
   /// </summary>
   public sealed record DeleteProgressInfo(string Message, int Percentage);
}
