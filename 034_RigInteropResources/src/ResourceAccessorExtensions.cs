/*
 * Helpers on IResourceAccessor for two jobs: picking a file name that does not clash with an
 * existing resource, and deleting a resource together with its related files.
 */
using System.Text;
using System.IO;
using Rig.Interop.Core.Resources;

namespace Rig.Interop.Resources
{
	public static class ResourceAccessorExtensions
	{
		#region public static methods *********************************************
		public static string GetUniqueFilePath(this IResourceAccessor accessor, string fileName, string fileExtension)
		{
			// Without an accessor nothing can clash, so the plain name is returned.
			if(accessor == null)
				return Path.ChangeExtension(fileName, fileExtension);

			string newFilePath = Path.ChangeExtension(fileName, fileExtension);
			if(accessor.ContainsResource(newFilePath) == false)
				return newFilePath;
			StringBuilder stringBuilder = new StringBuilder();
			int count = 1;
			// Numbers are tried from 1 upward. For fileName tex and extension png, when tex.png
			// and tex(1).png both exist, the result is tex(2).png.
			do
			{
				stringBuilder.Clear();
				stringBuilder.AppendFormat("{0}({1})", Path.ChangeExtension(fileName, null), count++);
				newFilePath = Path.ChangeExtension(stringBuilder.ToString(), fileExtension);
			} while (accessor.ContainsResource(newFilePath) == true);
			return newFilePath;
		}

		public static void DeleteResource(this IResourceAccessor accessor, IResource resource)
		{
			if(accessor == null || resource == null)
				return;
			// The main resource is deleted first, then every related file listed by the resource,
			// each through the same accessor.
			accessor.DeleteResource(resource.ResourceUrl);
			foreach(string file in resource.EnumerateReleatedFiles())
			{
				accessor.DeleteResource(file);
			}
		}

		#endregion
	}
}
