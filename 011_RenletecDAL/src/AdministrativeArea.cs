/*
 * Holds one administrative-area record: an integer Id, ContryCode, zip, phone code, city and area
 * name, all settable only inside the assembly.
 */
namespace Renletec.DAL
{
    public class AdministrativeArea
    {
        public int Id { get; internal set; }
        
        public string ContryCode { get; internal set; }
        
        public string Zip { get; internal set; }
        
        public string PhoneCode { get; internal set; }
        
        public string City { get; internal set; }

        public string AdministrativeName { get; internal set; }
    }
}
