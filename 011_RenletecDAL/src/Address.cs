/*
 * An abstract postal address with four string parts. InitNew blanks all four, and IsEmpty is true
 * only when every part is null, empty or whitespace.
 */
namespace Renletec.DAL   
{  
	public abstract class Address : ValidatableObject
	{
        public abstract string Country { get; set; }

        public abstract string Zip { get; set; }
        
        public abstract string City { get; set; }
        
        public abstract string Street { get; set; }
		
		public virtual void InitNew()
		{
            Country = string.Empty;
            Zip = string.Empty;
            City = string.Empty;
            Street = string.Empty;
		}

        /// <summary>
        /// This method is virtual so that subclasses with extra fields can include them in the
        /// test, as CompanyAddress does.
        /// </summary>
        public virtual bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(Country)
                && string.IsNullOrWhiteSpace(Zip)
                && string.IsNullOrWhiteSpace(City)
                && string.IsNullOrWhiteSpace(Street);
        }
    }
}
