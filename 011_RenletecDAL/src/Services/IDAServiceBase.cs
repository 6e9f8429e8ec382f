namespace Renletec.DAL.Services
{
	/// <summary>
	/// Common base of the data access service contracts; it declares no member of its own.
	/// </summary>
	public interface IDAServiceBase
	{
	}
}
