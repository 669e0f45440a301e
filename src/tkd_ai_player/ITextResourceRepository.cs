/*
 * Defines one method that returns a string for a given path.
 */
namespace tkd_ai_player
{
   public interface ITextResourceRepository
   {
      string LoadText(string path);
   }
}
