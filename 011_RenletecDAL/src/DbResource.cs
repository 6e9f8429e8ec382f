/*
 * Pairs an integer Id with a display name; Empty returns one shared instance with Id -1 and an
 * empty name.
 */
namespace Renletec.DAL
{
    public class DbResource
    {
        private static readonly DbResource kEmpty = new DbResource() { DisplayName = string.Empty, Id = -1 };

        public int Id { get; internal set; }

        public string DisplayName { get; internal set; }

        public static DbResource Empty
        {
            get { return kEmpty; }
        }
    }
}
