/*
 * Exposes a managed IResourceAccessor through the INativeResourceCollection interface. Each COM
 * IStream that comes in is wrapped in a ComStreamAdaptor before it is passed on. Writes are
 * refused up front when the wrapped accessor reports read-only.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using Rig.Interop.Core.Resources;
using Rig.Interop.Com;

namespace Rig.Interop.Resources
{
	public class ComResourceAccessorAdaptor : INativeResourceCollection
	{
		private IResourceAccessor	m_accessor;

		public ComResourceAccessorAdaptor(IResourceAccessor accessor)
		{
			m_accessor = accessor;
		}

		public bool containsResource(string resourcePath)
		{
			return m_accessor.ContainsResource(resourcePath);
		}

		public void readResource(string resourcePath, IStream stream)
		{
			m_accessor.ReadResource(resourcePath, new ComStreamAdaptor(stream));
		}
		
		public void writeResource(string resourcePath, IStream stream)
		{
			if(m_accessor.IsReadOnly)
				throw new InvalidOperationException("Resource accessor is read-only");

			m_accessor.WriteResource(resourcePath, new ComStreamAdaptor(stream));
		}
	}
}
