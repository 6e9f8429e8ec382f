using System.Windows.Media.Media3D;
using Rig.Interop.Com;
using Rig.Interop.Core;

namespace Rig.Interop
{
    /// <summary>
    ///     Extension class to model decorator object.
    /// </summary>
    public static class ModelExtensions
    {
        /// <summary>
        /// Evaluates the coordinate.
		/// If possible from the implementation the coordinate is calculated on a mesh intersection,
		/// otherwise it is calulated using the mathematical intersection with the cplane
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="pickRay">The pick ray.</param>
        /// <returns>The picked coordinate or null if no intersection exists.</returns>
        public static Point3D? EvaluateCoordinate(this ModelBase model, PickRay pickRay)
        {
			// A null ray or model yields null rather than throwing.
			if (null == pickRay) { return null; }

			return model?.ExecuteFunction((IObject m) =>
			{
				IModelInteractivity interactivity = m as IModelInteractivity;
				if (interactivity != null)
				{
					ray rayMarshal = new ray(pickRay);
					vec3 point = default(vec3);
					// The ray goes in and the point comes out in world space. Allowing the cplane
					// lets a ray that misses the mesh still hit the construction plane.
					if (interactivity.evaluateCoordinate(ref rayMarshal,
						XformOptions.kXformInWorld | XformOptions.kXformOutWorld | XformOptions.kXformAllowCplane, ref point))
					{
						return point.ToPoint3D();
					}
				}
				// Models without interactivity, and misses, both return null.
				return default(Point3D?);
			});
		}

		/// <summary>
		/// Transforms the coordinates.
		/// </summary>
		/// <param name="model">The model.</param>
		/// <param name="point">The point.</param>
		/// <param name="options">The options.</param>
		/// <returns></returns>
		public static Point3D? TransformCoordinates(this ModelBase model, Point3D point, XformOptions options)
        {
            return model?.ExecuteFunction((IObject m) =>
            {
                IModelInteractivity interactivity = m as IModelInteractivity;
                if (interactivity != null)
                {
                    vec3 pointMarshal = new vec3(point);
                    vec3 vecMarshal = default(vec3);
                    // The result is taken only when the native call reports success; otherwise
                    // null is returned.
                    if (interactivity.transformCoordinate(ref pointMarshal, options, ref vecMarshal))
                    {
                        return vecMarshal.ToPoint3D();
                    }
                }
                return default(Point3D?);
            });
        }

        /// <summary>
        ///     Selects the tool.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="toolId">The tool identifier.</param>
        public static void SelectTool(this ModelBase model, int toolId)
        {
            // Models without interactivity ignore tool selection.
            model?.ExecuteAction((IObject m) => (m as IModelInteractivity)?.selectTool(toolId));
        }

        /// <summary>
        ///     resets the current tool.
        /// </summary>
        /// <param name="model">The model.</param>
        public static void ResetCurrentTool(this ModelBase model)
        {
            model?.ExecuteAction((IObject m) => (m as IModelInteractivity)?.resetCurrentTool());
        }
	}
}
