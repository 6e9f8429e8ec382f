/*
 * Lets a parent hear when a lazily built property object is created or destroyed.
 */
namespace Renletec.DAL.EditableObjects
{
	internal interface ILazyInitPropertyHost
	{
		void PropertyObjectCreated(string propertyName);
		void PropertyObjectDestroyed(string propertyName);
	}
}
