/*
 * Names the fields a search keyword can target, with client fields first, then order fields, then
 * production fields, then two entries without those prefixes.
 */
namespace Renletec.DAL.Services
{
    /// <summary>
    /// Every number is set explicitly, so anything that stores or compares these as integers relies
    /// on each value staying fixed.
    /// </summary>
    public enum SearchKeyword
    {
        ClientId = 0,
        ClientFirstName = 1,
        ClientLastName = 2,
        ClientBirthdate = 3,
        ClientSalutation = 4,
        ClientTitle = 5,
        ClientZip = 6,
        ClientCity = 7,
        ClientCountry = 8,
        ClientPhonePrivate = 9,
        ClientPhoneWork = 10,
        ClientPhoneMobile = 11,
        ClientEMail = 12,
        ClientInsuranceType = 13,
        ClientInsuranceCompany = 14,
        ClientResponsible = 15,
        ClientSourceId = 16,
        OrderId = 17,
        OrderCreateUser = 18,
        OrderModifyUser = 19,
        OrderKind = 20,
        OrderResponsible = 21,
        OrderDeliveryName = 22,
        OrderAttPhysician = 23,
        OrderShoeState = 24,
        OrderShoeType = 25,
        OrderBlockType = 26,
        OrderPrescreption = 27,
        OrderSourceId = 28,
        ProductionId = 29,
        ProductionSourceId = 30,
        ProductionTrackingNote = 31,
        ProductionState = 32,
        ProductionAction = 33,
        ProductionWorkflow = 34,
        /// <summary>
        /// These two final members, 35 and 36, follow the production group directly.
        /// </summary>
        CompositePhoneFax = 35,
        UtilityDate = 36,
    }
}
