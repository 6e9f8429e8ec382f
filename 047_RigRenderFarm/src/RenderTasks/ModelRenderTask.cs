using System;
using System.IO;
using System.Windows.Media;
using Rig.Interop;
using static Rig.Interop.Wpf.OfflineView;
using Rig.RenderFarm.Core;

namespace Rig.RenderFarm.RenderTasks
{
	/// <summary>
	/// A render task that acquires a resource (a model and a view) and renders it to a stream according to a number of properties that can be set on this task.
	/// </summary>
	/// <typeparam name="T">A model, such as a PreviewModel or DigiModel.</typeparam>
	public sealed class ModelRenderTask<T> : RenderTask
		where T : ModelBase, new()
	{
		private RenderingResource<T> _resource;

		/// <summary>
		/// Gets or sets a value indicating the DPI resolution of the final image.
		/// </summary>
		public override double Dpi { get; set; } = 96.0;

		/// <summary>
		/// Gets or sets a value indicating the render (buffer) resolution factor compared to the final image.
		/// </summary>
		public override double RenderScale { get; set; } = 1.0;

		/// <summary>
		/// Gets or sets the format of the image to be rendered.
		/// </summary>
		public override ImageFormat Format { get; set; } = ImageFormat.Jpeg;

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public ModelRenderTask()
		{
			_resource = RenderingResourceManager.Current.AcquireResource<T>();
		}

		/// <summary>
		/// Gets the model for which this task will render an image.
		/// </summary>
		public T Model => _resource.Model;

		/// <summary>
		/// Gets a value indicating whether this task is usable.
		/// </summary>
		public bool IsValid => _resource.View != null && _resource.Model != null;

		/// <inheritdoc/>
		public override void Render(Stream image)
		{
			if (image == null)
				throw new ArgumentNullException(nameof(image));

#pragma warning disable CS0618
			// The property manager is disposed before the update so the setting is applied when
			// the model is updated.
			using (var properties = new PropertyManager(_resource.Model))
			{
				// Turning off the processing budget before updating lets the offline render
				// process the whole model rather than a budgeted part.
				properties.Value("processing/budget/enabled", false);
			}
#pragma warning restore CS0618

			// The model is updated before the image is taken so the view renders its current
			// state.
			_resource.Model.Update();

			_resource.View.CreateImage(_resource.Model, Dpi, RenderScale, image, Format);
		}

		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			// Releasing only once and then switching to Empty makes repeated Dispose calls
			// harmless and keeps the resource from going back to the pool twice.
			if (_resource != RenderingResource<T>.Empty)
			{
				RenderingResourceManager.Current.ReleaseResource(_resource);
				_resource = RenderingResource<T>.Empty;
			}
		}

		/// <inheritdoc/>
		public override Color BackgroundColor
		{
			// All view settings read and write the pooled view directly, so they are only usable
			// while IsValid holds and before Dispose, when View becomes null.
			get => _resource.View.BackgroundColor;
			set => _resource.View.BackgroundColor = value;
		}

		/// <inheritdoc/>
		public override Color GridColor 
		{ 
			get => _resource.View.GridColor;
			set => _resource.View.GridColor = value;
		}
		/// <inheritdoc/>
		public override bool ShowAxis 
		{ 
			get => _resource.View.ShowAxis;
			set => _resource.View.ShowAxis = value;
		}
		/// <inheritdoc/>
		public override bool ShowGrid 
		{ 
			get => _resource.View.ShowGrid;
			set => _resource.View.ShowGrid = value;
		}
		/// <inheritdoc/>
		public override bool ShowControls 
		{
			get => _resource.View.ShowControls;
			set => _resource.View.ShowControls = value;
		}

		/// <inheritdoc/>
		public override bool EnableVigneting
		{
			get => _resource.View.EnableVignetting;
			set => _resource.View.EnableVignetting = value;
		}

		/// <inheritdoc/>
		public override double GridStep 
		{ 
			get => _resource.View.GridStep;
			set => _resource.View.GridStep = value;
		}

		/// <inheritdoc/>
		public override System.Windows.Size ViewSize 
		{
			get => _resource.View.ViewSize;
			set => _resource.View.ViewSize = value; 
		}

		/// <inheritdoc/>
		public override ImageSizeSource SizeSource 
		{
			get => _resource.View.SizeSource;
			set => _resource.View.SizeSource = value;
		}

		/// <inheritdoc/>
		public override bool ZoomToFit 
		{
			get => _resource.View.ZoomToFit;
			set => _resource.View.ZoomToFit = value; 
		}
	}
}
