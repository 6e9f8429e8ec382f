using System.IO;
using Renletec.Common.Utility;
using Rig.Interop;
using Rig.RenderFarm.RenderTasks;
namespace Rig.RenderFarm
{
	/// <summary>
	/// Class responsible for creating RenderTask instances from various data sources.
	/// </summary>
	public static class RenderTaskFactory
	{
		/// <summary>
		/// Loads digitizer data from a stream and returns a render task for it.
		/// </summary>
		/// <param name="data">Stream containing previously serialized digitizer data.</param>
		/// <param name="format">Format of the data contained in the stream.</param>
		public static RenderTask RenderDigitizerData(Stream data, string format)
		{
			// The task acquires a pooled resource on construction, so every exit path must dispose
			// it or the resource is never returned to the pool.
			var result = new ModelRenderTask<DigiModel>();

			if (!result.IsValid)
			{
				result.Dispose();
				return null;
			}

			// Reads start from position 0 regardless of where the caller left the stream; the
			// scoped state puts the position back afterwards.
			try
			{
				using (new ScopedStreamState(data, 0L))
				using (var reader = GeoFormatManager.Current[format].CreateReader(data))
				{
					result.Model.ImportDigiData(reader);
					// Positioning runs after the whole import so it sees all of the imported data.
					result.Model.AutoPosition();
				}
			}
			catch
			{
				result.Dispose();
				throw;
			}

			return result;
		}

		/// <summary>
		/// Loads geometry data from a stream and returns a render task for it.
		/// </summary>
		/// <param name="data">Stream contianing previously serialized geometry data.</param>
		/// <param name="format">Format of the data contained in the stream.</param>
		public static RenderTask RenderGeometry(Stream data, string format)
		{
			var result = new ModelRenderTask<PreviewModel>();

			if (!result.IsValid)
			{
				result.Dispose();
				return null;
			}

			try
			{
				using (new ScopedStreamState(data, 0L))
				using (var reader = GeoFormatManager.Current[format].CreateReader(data))
				{
					result.Model.Load(reader);
				}
			}
			catch
			{
				result.Dispose();
				throw;
			}

			return result;
		}
	}
}
