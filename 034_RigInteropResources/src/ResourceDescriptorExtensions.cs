/*
 * Picks a descriptor's file name: the resource name in ResourceName mode, and otherwise the ID in
 * hyphenated D form, such as 8-4-4-4-12 hex digits.
 */
using Rig.Interop.Core.Resources;

namespace Rig.Interop.Resources
{
	public static class ResourceDescriptorExtensions
	{
		#region public static methods *************************************************
		
		public static string ComposeResourceFileName(this IResourceDescriptor descriptor)
		{
			return descriptor.NamingMode == ResourceNamingMode.ResourceName ? 
				descriptor.ResourceName :
				descriptor.ResourceID.ToString("D");
		}

		#endregion
	}
}
