/*
 * Extends Address with a company name, which InitNew blanks and which must also be blank for
 * IsEmpty to return true.
 */
namespace Renletec.DAL   
{  
	public abstract class CompanyAddress : Address
	{
        public abstract string CompanyName { get; set; }
		
		public override void InitNew()
		{
            base.InitNew();
            CompanyName = string.Empty;
		}

        public override bool IsEmpty()
        {
            return base.IsEmpty() && string.IsNullOrWhiteSpace(CompanyName);
        }
    }
}
