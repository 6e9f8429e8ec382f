/*
 * Named date-interval choices for searches, numbered zero through five without gaps.
 */
namespace Renletec.DAL.Services
{
    public enum SearchDateInterval
    {
        NoInterval = 0,
        Creation = 1,
        Modification = 2,
        CreationModification = 3,
        DueDate = 4,
        NoOrder = 5,
    }
}
