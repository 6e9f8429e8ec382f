/*
 * Holds one order and its heavy data: a 2D geometry and a design model for each side. It moves
 * that data between the entity, an IOrderDAService and zip packages read or written through
 * CompositeModelReader and CompositeModelWriter. Load fetches only the order fields and marks both
 * kinds of heavy data unloaded; LoadGeometry and LoadModel fetch them on demand, and model loading
 * falls back to building models from the stored geometry. Most mutators work under SyncRoot inside
 * a ScopedNotifyLock and raise property notifications only after the lock is left. Dirty state
 * joins base tracking with ambient flags, and the XML exchange carries only the plain order
 * fields.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using BLToolkit.EditableObjects;
using BLToolkit.TypeBuilder;
using Renletec.Common.Utility;
using Renletec.DAL.EditableObjects;
using Renletec.DAL.IO;
using Renletec.DAL.Services;
using Rig.Interop;
using Rig.Interop.Core.Resources;

namespace Renletec.DAL
{
	/// <summary>
	/// The abstract properties are left to BLToolkit's type builder, and InstanceType makes
	/// EditableDesignModel the concrete type behind both model properties. The
	/// ILazyInitPropertyHost callbacks at the end record which model objects have actually been
	/// created.
	/// </summary>
	public abstract class OrderEntity : LobEntityBase, Renletec.DAL.Xml.IXmlExchange, ILazyInitPropertyHost
	{
		/// <summary>
		/// Marks changes to 2D data that property tracking does not see; callers set bits with
		/// SetAmbientDirty, and any nonzero value makes IsDirty true until AcceptChanges or
		/// RejectChanges clears it.
		/// </summary>
		[Flags]
		public enum AmbientDirty
		{
			Left2DData = 0x1, Right2DData = 0x2,
		}

		/// <summary>
		/// Lists every part, geometry and model for both sides, in a form that can be passed
		/// straight to ExportModel as partsToExport.
		/// </summary>
		public static readonly CompositeModelPart[] kDefaultExportParts = new[] {
			CompositeModelPart.LeftGeometry, CompositeModelPart.LeftModel,
			CompositeModelPart.RightGeometry, CompositeModelPart.RightModel,
		};

		/// <summary>
		/// Lists the same four parts as the export default, in a form that can be passed straight
		/// to ImportModel as partsToImport.
		/// </summary>
		public static readonly CompositeModelPart[] kDefaultImportParts = new[] {
			CompositeModelPart.LeftGeometry, CompositeModelPart.LeftModel,
			CompositeModelPart.RightGeometry, CompositeModelPart.RightModel,
		};

		// We need to sync state of properties that were potentially loaded lazily
		[Flags]
		private enum State
		{
			/// <summary>
			/// Bits are set by PropertyObjectCreated and cleared by PropertyObjectDestroyed; Reset,
			/// Dispose and the block name code check them so they only act on a model instance that
			/// already exists.
			/// </summary>
			LeftModel = 0x1, RightModel = 0x2,
		}

		// ################################################################

		private State m_state;
		/// <summary>
		/// Both loaded flags start true, so a fresh entity counts as fully loaded; Load, ReadXml,
		/// ResetModel and DisposeLargeObjects clear them, and CompressGeometry and CompressModel
		/// return null for a kind that is flagged unloaded, so Save never sends data that was never
		/// fetched.
		/// </summary>
		private volatile bool m_isModelLoaded = true;
		private volatile bool m_isGeometryLoaded = true;
		/// <summary>
		/// Written without taking SyncRoot; SetAmbientDirty ORs bits in, AcceptChanges and
		/// RejectChanges zero it.
		/// </summary>
		private volatile AmbientDirty m_ambientDirty;

		/// <summary>
		/// gets a value indicating whether changes are pending
		/// </summary>
		/// <value>
		/// <c>true</c> if this object is new or dirty; otherwise, <c>false</c>.
		/// </value>
		public override bool IsDirty
		{
			// For example, with base tracking clean and SetAmbientDirty(Left2DData) called,
			// m_ambientDirty is 0x1 and this returns true.
			get { return base.IsDirty || (m_ambientDirty != (AmbientDirty)0); }
		}

		/// <summary>
		/// gets a value indicating whether the 2D data were loaded
		/// </summary>
		public bool GeometryLoaded
		{
			get { return m_isGeometryLoaded; }
		}

		/// <summary>
		/// gets a value indicating whether the model were loaded
		/// </summary>
		public bool ModelLoaded
		{
			get { return m_isModelLoaded; }
		}

		/// <summary>
		/// gets a descriptive string giving both milling block names delimited by a '/' or just one, if both blocks are the same
		/// </summary>
		/// <value>a title like "F 123a / F 123b" or just a single block name</value>
		/// <seealso cref="ResolveBlockSize"/>
		public string BlockSize
		{
			// Computed afresh on each read; OnPropertyChanged raises a BlockSize notification
			// whenever LeftModel or RightModel is announced, so bound views re-read it.
			get { return ResolveBlockSize(); }
		}

		// ################################################################

		public abstract System.Guid UidClient { get; internal set; }
		public abstract CreationInfo CreationInfo { get; }
		public abstract DateTime? GeometryDate { get; set; }
		public abstract DateTime? ModelDate { get; set; }
		public abstract DateTime? DueDate { get; set; }
		public abstract string Kind { get; set; }
		public abstract string Responsible { get; set; }
		public abstract int Pairs { get; set; }
		public abstract CompanyAddress DeliveryAddress { get; set; }
		public abstract float Weight { get; set; }
		public abstract string AttPhysician { get; set; }
		public abstract string Pathology { get; set; }
		public abstract string Prescreption { get; set; }
		public abstract string ShoeState { get; set; }
		public abstract string ShoeType { get; set; }
		public abstract string ShoeSize { get; set; }
		public abstract string ShoeManufacturer { get; set; }
		public abstract string ShoeModel { get; set; }
		public abstract string ExtraInfo { get; set; }
		public abstract string ModelNote { get; set; }
		public abstract string InventoryTag { get; set; }
		public abstract string BlockType { get; set; }
		public abstract string BlockCover { get; set; }
		public abstract OrderGeometry LeftGeometry { get; protected set; }
		public abstract OrderGeometry RightGeometry { get; protected set; }
		[InstanceType(typeof(EditableDesignModel))] public abstract DesignModel LeftModel { get; protected set; }
		[InstanceType(typeof(EditableDesignModel))] public abstract DesignModel RightModel { get; protected set; }

		// ################################################################

		public override void InitNew()
		{
			// Puts every field back to its default and clears the loaded and ambient state, so a
			// reused instance behaves like a fresh one.
			lock (SyncRoot)
			{
				using (new ScopedNotifyLock(this))
				{
					DeliveryAddress.InitNew();
					CreationInfo.InitNew();

					// set defaults
					UidClient = Guid.Empty;
					GeometryDate = null;
					ModelDate = null;
					DueDate = null;
					Kind = string.Empty;
					Responsible = string.Empty;
					// Pairs is the one field whose default is not empty or zero; a new order
					// starts with one pair.
					Pairs = 1;
					Weight = 0;
					AttPhysician = string.Empty;
					Pathology = string.Empty;
					Prescreption = string.Empty;
					ShoeState = string.Empty;
					ShoeType = string.Empty;
					ShoeSize = string.Empty;
					ShoeManufacturer = string.Empty;
					ShoeModel = string.Empty;
					ExtraInfo = string.Empty;
					ModelNote = string.Empty;
					InventoryTag = string.Empty;
					BlockType = string.Empty;
					BlockCover = string.Empty;

					LeftGeometry.InitNew();
					RightGeometry.InitNew();

					// A model that was never created is skipped, as the State bits show, instead
					// of being reset.
					if (m_state.HasFlag(State.LeftModel))
						LeftModel.Reset();
					if (m_state.HasFlag(State.RightModel))
						RightModel.Reset();

					// A blank order counts as fully loaded, so anything set later is included when
					// it is saved.
					m_isModelLoaded = true;
					m_isGeometryLoaded = true;
					m_ambientDirty = (AmbientDirty)0;

					base.InitNew();
				}
			}
		}

		public void InitNew(System.Guid uidClient)
		{
			lock (SyncRoot)
			{
				using (new ScopedNotifyLock(this))
				{
					// The full reset runs first; the client id is then set and accepted at once,
					// so it does not count as a pending member change.
					InitNew();

					UidClient = uidClient;
					AcceptMemberChanges(() => UidClient);
				}
			}
		}

		public void Load(System.Guid uidOrder, Renletec.DAL.Services.IOrderDAService service)
		{
			lock (SyncRoot)
			{
				using (new ScopedNotifyLock(this))
				{
					// After the reset, both heavy kinds are flagged unloaded, so the service only
					// fills the order fields here and geometry and models wait for LoadGeometry or
					// LoadModel.
					InitNew();

					m_isGeometryLoaded = false;
					m_isModelLoaded = false;

					service.Load(uidOrder, this);
				}
			}
		}

		public void LoadGeometry(Renletec.DAL.Services.IOrderDAService service)
		{
			lock (SyncRoot)
			{
				// This is a no-op once the geometry is loaded; LoadGeometryImpl sets the flag, and
				// an early return raises no notifications.
				if (GeometryLoaded)
					return;

				using (new ScopedNotifyLock(this))
				{
					LoadGeometryImpl(Uid, service);
				}
			}

			// notify after releasing locks as we may prompt a modal dialog
			OnPropertyChanged("LeftGeometry");
			OnPropertyChanged("RightGeometry");
		}

		public void LoadModel(Renletec.DAL.Services.IOrderDAService service)
		{
			// BeginPendingLoad runs before the lock is taken and EndPendingLoad runs in the
			// finally block, so the pair stays balanced on the early return and when loading
			// throws.
			BeginPendingLoad();

			try
			{
				lock (SyncRoot)
				{
					// An early return when the model is already loaded still runs the finally
					// block, but skips the notifications below.
					if (ModelLoaded)
						return;

					using (new ScopedNotifyLock(this))
					{
						// LoadModelImpl may also load geometry if it has to build the models from
						// it.
						LoadModelImpl(Uid, service);
					}
				}
			}
			finally
			{
				EndPendingLoad();
			}

			// notify after releasing locks as we may prompt a modal dialog
			OnPropertyChanged("LeftModel");
			OnPropertyChanged("RightModel");
		}

		public void Save(Renletec.DAL.Services.IOrderDAService service)
		{
			lock (SyncRoot)
			{
				// Changes are accepted after the service is called. If the service throws, the
				// entity still reports its changes as pending.
				using (var modelData = CompressGeometry())
				using (var geometryData = CompressModel())
				{
					// Either package may be null when its kind is unloaded or has no data; both
					// are disposed only after the service returns.
					service.Save(this, modelData, geometryData);
				}
				AcceptChanges();
			}
		}

		public void SaveModel(Renletec.DAL.Services.IOrderDAService service)
		{
			// The four part members are accepted before anything is sent, so they stop counting as
			// pending even if the service call below throws.
			AcceptMemberChanges("LeftGeometry");
			AcceptMemberChanges("RightGeometry");
			AcceptMemberChanges("LeftModel");
			AcceptMemberChanges("RightModel");

			lock (SyncRoot)
			{
				// we do not need to serialize this object, only the model
				using (var modelData = CompressGeometry())
				using (var geometryData = CompressModel())
				{
					// The service is called only when at least one package was produced.
					if(modelData != null || geometryData != null)
						service.SaveModel(this, modelData, geometryData);
				}

				// now the leftover model exists also on the server - no reason to resave it
				m_isGeometryLoaded = true;
				m_isModelLoaded = true;
			}
		}

		public void ExportModel(CompositeModelWriter writer, System.Collections.Generic.IEnumerable<CompositeModelPart> partsToExport, Renletec.DAL.Services.IOrderDAService service)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");
			if (partsToExport == null)
				throw new ArgumentNullException("partsToExport");

			// An array is used as-is, and any other sequence is copied once so the repeated
			// Contains calls do not enumerate it again; an empty list returns before anything is
			// loaded.
			var exportParts = (partsToExport as CompositeModelPart[]) ?? partsToExport.ToArray();
			if (!exportParts.Any())
				return;

			var hadToLoadModel = false;
			var hadToLoadGeometry = false;

			lock (SyncRoot)
			{
				using (new ScopedNotifyLock(this))
				{
					// Only requested kinds that are not yet loaded are fetched. For example,
					// partsToExport = {LeftGeometry} on an order just loaded with Load fetches the
					// geometry but not the models.
					if (!m_isModelLoaded)
					{
						if (exportParts.Contains(CompositeModelPart.LeftModel) || exportParts.Contains(CompositeModelPart.RightModel))
						{
							// SyncRoot is already held here; C# lock is reentrant, so the nested
							// lock in LoadModel and LoadGeometry does not block.
							LoadModel(service);
							hadToLoadModel = true;
						}
					}

					if (!m_isGeometryLoaded)
					{
						if (exportParts.Contains(CompositeModelPart.LeftGeometry) || exportParts.Contains(CompositeModelPart.RightGeometry))
						{
							LoadGeometry(service);
							hadToLoadGeometry = true;
						}
					}

					// A requested part that has no data is skipped silently, so the writer
					// receives only parts with content.
					if (LeftModel.HasData && exportParts.Contains(CompositeModelPart.LeftModel))
						writer.Write(CompositeModelPart.LeftModel, LeftModel);

					if (RightModel.HasData && exportParts.Contains(CompositeModelPart.RightModel))
						writer.Write(CompositeModelPart.RightModel, RightModel);

					if (LeftGeometry.HasData && exportParts.Contains(CompositeModelPart.LeftGeometry))
					{
						using (new ScopedStreamState(LeftGeometry.Data))
						{
							writer.Write(CompositeModelPart.LeftGeometry, LeftGeometry.Format, LeftGeometry.Data);
						}
					}

					if (RightGeometry.HasData && exportParts.Contains(CompositeModelPart.RightGeometry))
					{
						using (new ScopedStreamState(RightGeometry.Data))
						{
							writer.Write(CompositeModelPart.RightGeometry, RightGeometry.Format, RightGeometry.Data);
						}
					}
				}
			}

			// notify after releasing locks as we may prompt a modal dialog
			if (hadToLoadGeometry)
			{
				// Notifications are raised only for the kinds this call had to load, after
				// SyncRoot is released.
				OnPropertyChanged("LeftGeometry");
				OnPropertyChanged("RightGeometry");
			}

			if (hadToLoadModel)
			{
				OnPropertyChanged("LeftModel");
				OnPropertyChanged("RightModel");
			}
		}

		public bool ImportModel(CompositeModelReader reader, System.Collections.Generic.IEnumerable<CompositeModelPart> partsToImport)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (partsToImport == null)
				throw new ArgumentNullException("partsToImport");

			// This uses the same array-or-copy step as export; an empty list returns false and
			// leaves the entity untouched.
			var importParts = (partsToImport as CompositeModelPart[]) ?? partsToImport.ToArray();
			if (!importParts.Any())
				return false;

			lock (SyncRoot)
			{
				using (new ScopedNotifyLock(this))
				{
					// Both flags start false and each successful Read ORs in true. For example,
					// importing {LeftModel, RightModel} from a package holding only RightModel
					// resets both models, leaves m_isModelLoaded true and leaves
					// m_isGeometryLoaded false.
					m_isGeometryLoaded = false;
					m_isModelLoaded = false;

					// import geometry first because it can include a transformation matrix which must not be used by models
					if (importParts.Contains(CompositeModelPart.LeftGeometry))
					{
						// A requested part is cleared even when the package lacks it, so importing
						// an absent part empties that side.
						LeftGeometry.InitNew();

						if (reader.ContainsModelPart(CompositeModelPart.LeftGeometry))
						{
							LeftGeometry.Format = reader.ReadFormat(CompositeModelPart.LeftGeometry);
							m_isGeometryLoaded |= reader.Read(CompositeModelPart.LeftGeometry, LeftGeometry.Data);
						}
					}

					if (importParts.Contains(CompositeModelPart.RightGeometry))
					{
						RightGeometry.InitNew();

						if (reader.ContainsModelPart(CompositeModelPart.RightGeometry))
						{
							RightGeometry.Format = reader.ReadFormat(CompositeModelPart.RightGeometry);
							m_isGeometryLoaded |= reader.Read(CompositeModelPart.RightGeometry, RightGeometry.Data);
						}
					}

					if (importParts.Contains(CompositeModelPart.LeftModel))
					{
						LeftModel.Reset();

						if (reader.ContainsModelPart(CompositeModelPart.LeftModel))
							m_isModelLoaded |= reader.Read(CompositeModelPart.LeftModel, LeftModel);
					}

					if (importParts.Contains(CompositeModelPart.RightModel))
					{
						RightModel.Reset();

						if (reader.ContainsModelPart(CompositeModelPart.RightModel))
							m_isModelLoaded |= reader.Read(CompositeModelPart.RightModel, RightModel);
					}
				}
			}

			// All four notifications fire regardless of which parts were requested.
			OnPropertyChanged("LeftGeometry");
			OnPropertyChanged("RightGeometry");
			OnPropertyChanged("LeftModel");
			OnPropertyChanged("RightModel");

			// A kind that was not imported stays flagged unloaded, so a later LoadGeometry or
			// LoadModel fetches both sides of it from the service and replaces what is in memory.
			return m_isGeometryLoaded || m_isModelLoaded;
		}

		public void SetMeasurement(Rig.Interop.Core.ShapeDesign side, IGeometryData geometry)
		{
			if (geometry == null)
				throw new ArgumentNullException("geometry");
			// An Undefined side or a geometry without data is rejected before any state changes.
			if (side == Rig.Interop.Core.ShapeDesign.Undefined || !geometry.HasData)
				throw new ArgumentException("side");

			lock (SyncRoot)
			{
				OrderGeometry orderGeometry;
				DesignModel model;

				// Any side other than Left is treated as Right.
				if (Rig.Interop.Core.ShapeDesign.Left == side)
				{
					orderGeometry = LeftGeometry;
					model = LeftModel;
				}
				else
				{
					orderGeometry = RightGeometry;
					model = RightModel;
				}

				using (new ScopedNotifyLock(this))
				{
					orderGeometry.InitNew();
					model.Reset();

					orderGeometry.Format = geometry.Format;
					// The source is rewound before copying, and the copy is rewound afterwards, so
					// the format reader starts at the first byte.
					geometry.Data.Position = 0;
					geometry.Data.CopyTo(orderGeometry.Data);
					orderGeometry.Data.Position = 0;

					// The reader is chosen by the geometry's format from GeoFormatManager.Current,
					// and the model is rebuilt from the digitized data.
					using (var reader = GeoFormatManager.Current[orderGeometry.Format].CreateReader(orderGeometry.Data))
					{
						model.ImportDigiData(reader);
					}

					// FootSide is set after the import and before AutoPosition.
					model.FootSide = side;
					model.AutoPosition();
				}

				// Both kinds are marked loaded so the next Save includes the new measurement.
				m_isGeometryLoaded = true;
				m_isModelLoaded = true;
			}

			// Only the side that changed is announced, after the lock is released.
			if (Rig.Interop.Core.ShapeDesign.Left == side)
			{
				OnPropertyChanged(() => LeftGeometry);
				OnPropertyChanged(() => LeftModel);
			}
			else
			{
				OnPropertyChanged(() => RightGeometry);
				OnPropertyChanged(() => RightModel);
			}
		}

		public void Delete(Renletec.DAL.Services.IOrderDAService service)
		{
			lock (SyncRoot)
			{
				// A new entity was never stored, so there is nothing to delete; otherwise the
				// service deletes it and the instance is reset to a blank order.
				if (IsNew)
					return;

				Delete(Uid, service);
				InitNew();
			}
		}

		public static void Delete(System.Guid uidOrder, Renletec.DAL.Services.IOrderDAService service)
		{
			// Deletes by id only, with no entity and no locking.
			service.Delete(uidOrder);
		}

		public void ResetModel()
		{
			lock (SyncRoot)
			{
				// Clears both sides and marks them unloaded, so the next LoadGeometry or LoadModel
				// fetches them again; no notifications are raised here.
				m_isGeometryLoaded = false;
				m_isModelLoaded = false;

				LeftGeometry.InitNew();
				RightGeometry.InitNew();

				if (m_state.HasFlag(State.LeftModel))
					LeftModel.Reset();
				if (m_state.HasFlag(State.RightModel))
					RightModel.Reset();
			}
		}

		public void SwapModel()
		{
			lock (SyncRoot)
			{
				using (new ScopedNotifyLock(this))
				{
					// The model objects and the geometry objects trade places. Each model's
					// milling block is mirrored, and FootSide is relabelled to match its new side.
					var rightModel = RightModel;
					var leftModel = LeftModel;

					LeftModel = rightModel;
					RightModel = leftModel;

					if (LeftModel.HasMillingBlock)
						LeftModel.MillingBlock.Mirror();
					// A model with an Undefined foot side keeps it rather than being labelled.
					if (LeftModel.FootSide != Rig.Interop.Core.ShapeDesign.Undefined)
						LeftModel.FootSide = Rig.Interop.Core.ShapeDesign.Left;

					if (RightModel.HasMillingBlock)
						RightModel.MillingBlock.Mirror();
					if (RightModel.FootSide != Rig.Interop.Core.ShapeDesign.Undefined)
						RightModel.FootSide = Rig.Interop.Core.ShapeDesign.Right;

					var rightGeometry = RightGeometry;
					var leftGeometry = LeftGeometry;

					LeftGeometry = rightGeometry;
					RightGeometry = leftGeometry;
				}
			}

			OnPropertyChanged("LeftGeometry");
			OnPropertyChanged("LeftModel");
			OnPropertyChanged("RightGeometry");
			OnPropertyChanged("RightModel");
		}

		public void SetAmbientDirty(AmbientDirty dirtyFlags)
		{
			// Bits accumulate: calling with Left2DData and then Right2DData leaves 0x3. IsDirty is
			// announced because its computed value may have changed.
			m_ambientDirty |= dirtyFlags;
			OnPropertyChanged("IsDirty");
		}

		// ################################################################

		#region static methods

		public static void LoadModel(System.Guid uidOrder, DesignModel leftModel, DesignModel rightModel, Renletec.DAL.Services.IOrderDAService service)
		{
			// Fills models supplied by the caller with no entity involved; passing null for one
			// side skips that side, and null for both returns at once.
			if ((null == leftModel) && (null == rightModel))
				return;

			using (var outputData = new MemoryStream())
			{
				try
				{
					if (null != leftModel)
						leftModel.Reset();
					if (null != rightModel)
						rightModel.Reset();

					var modelsLoaded = 0;

					// Both sides are read from the one model package; for each side the model part
					// is tried first, then that side's geometry part.
					if (service.LoadModel(uidOrder, outputData))
					{
						outputData.Position = 0;

						using (var packageReader = new Rig.Interop.Resources.ZipResourceAccessor(outputData, leaveOpen: true))
						using (var reader = CompositeModelReader.Create(packageReader))
						{
							if (null != leftModel && LoadModel(leftModel, reader, CompositeModelPart.LeftModel, CompositeModelPart.LeftGeometry))
								System.Threading.Interlocked.Increment(ref modelsLoaded);
							if (null != rightModel && LoadModel(rightModel, reader, CompositeModelPart.RightModel, CompositeModelPart.RightGeometry))
								System.Threading.Interlocked.Increment(ref modelsLoaded);
						}
					}

					// if no actual model was read, try to create it from the raw 2D geometry which is stored beside the model
					if (0 == modelsLoaded)
					{
						// Only when neither side loaded is the stream emptied and reused, so the
						// geometry package is written from its start.
						outputData.SetLength(0);

						if (service.LoadGeometry(uidOrder, outputData))
						{
							// One scratch geometry is shared by both sides and cleared with
							// InitNew before each one.
							var geometry = InstanceOf<OrderGeometry>.Create();
							outputData.Position = 0;

							using (var packageReader = new Rig.Interop.Resources.ZipResourceAccessor(outputData, leaveOpen: true))
							using (var reader = CompositeModelReader.Create(packageReader))
							{
								if (null != leftModel)
								{
									geometry.InitNew();

									LoadGeometry(geometry, reader, CompositeModelPart.LeftGeometry);
									LoadModelFromGeometry(geometry, leftModel);
								}

								if (null != rightModel)
								{
									geometry.InitNew();

									LoadGeometry(geometry, reader, CompositeModelPart.RightGeometry);
									LoadModelFromGeometry(geometry, rightModel);
								}
							}
						}
					}
				}
				catch (Exception)
				{
					// ok, we leave the models undefined
					if (null != leftModel)
						leftModel.Reset();
					// Any failure in the service, the package or the import leaves both supplied
					// models reset, and the exception is not passed on.
					if (null != rightModel)
						rightModel.Reset();
				}
			}
		}

		private static void LoadGeometry(OrderGeometry geometry, CompositeModelReader reader, CompositeModelPart part)
		{
			// An absent part leaves the geometry as the caller prepared it; the result of Read is
			// not checked.
			if (!reader.ContainsModelPart(part))
				return;
			geometry.Format = reader.ReadFormat(part);
			reader.Read(part, geometry.Data);
		}

		private static bool LoadModel(DesignModel model, CompositeModelReader reader, CompositeModelPart part)
		{
			// Returns false when the part is absent or Read reports failure.
			if (!reader.ContainsModelPart(part))
				return false;
			return reader.Read(part, model);
		}

		/// <summary>
		/// Falls back to the same side's geometry part in the same package. For example, a package
		/// holding only LeftGeometry fails the model read, then its bytes are read into a temporary
		/// stream and imported, the model is auto-positioned, and the method returns true.
		/// </summary>
		private static bool LoadModel(DesignModel model, CompositeModelReader reader, CompositeModelPart part, CompositeModelPart geometryPart)
		{
			// successful if model or geometry could be loaded
			if (LoadModel(model, reader, part))
				return true;

			// ok, check for geometry
			if (!reader.ContainsModelPart(geometryPart))
				return false;

			using (MemoryStream geometryData = new MemoryStream())
			{
				if (!reader.Read(geometryPart, geometryData))
					return false;
				// The stream is rewound after Read wrote into it, so the format reader sees the
				// whole geometry.
				geometryData.Position = 0;

				var format = reader.ReadFormat(geometryPart);

				using (var geoReader = GeoFormatManager.Current[format].CreateReader(geometryData))
				{
					model.ImportDigiData(geoReader);
				}
				model.AutoPosition();
				return true;
			}
		}

		private static void LoadModelFromGeometry(OrderGeometry geometry, DesignModel model)
		{
			// Invalid geometry leaves the model as it was, which after the callers' Reset means
			// empty.
			if (!geometry.IsValid())
				return;

			using (var geoReader = geometry.CreateGeoReader())
			{
				model.ImportDigiData(geoReader);
			}
			model.AutoPosition();
		}

		#endregion

		// ################################################################

		#region ILargeObjectHost

		public override void DisposeLargeObjects()
		{
			// Only models that were created are disposed. Geometry is cleared, both kinds are
			// marked unloaded so they are fetched again on demand, and then a garbage collection
			// is forced.
			lock (SyncRoot)
			{
				if (m_state.HasFlag(State.LeftModel))
					LeftModel.Dispose();
				if (m_state.HasFlag(State.RightModel))
					RightModel.Dispose();

				LeftGeometry.InitNew();
				RightGeometry.InitNew();

				m_isModelLoaded = false;
				m_isGeometryLoaded = false;

				GC.Collect();
			}

			base.DisposeLargeObjects();
		}

		#endregion

		protected override void OnPropertyChanged(string propertyName)
		{
			// The base notification goes out first. The names are compared ignoring case, so
			// "leftmodel" also triggers the derived BlockSize notification.
			base.OnPropertyChanged(propertyName);

			if (string.Compare(propertyName, "LeftModel", StringComparison.OrdinalIgnoreCase) == 0 ||
				string.Compare(propertyName, "RightModel", StringComparison.OrdinalIgnoreCase) == 0)
			{
				OnPropertyChanged(() => BlockSize);
			}
		}

		public override void AcceptChanges()
		{
			// Base change tracking does not know the ambient flags, so they are cleared here along
			// with it.
			m_ambientDirty = (AmbientDirty)0;
			base.AcceptChanges();
		}

		public override void RejectChanges()
		{
			// The ambient flags are cleared on reject too; there is no earlier value to roll back
			// to.
			m_ambientDirty = (AmbientDirty)0;
			base.RejectChanges();
		}

		#region private members

		/// <summary>
		/// implements the actual model loading; assumes that the lock is already set
		/// </summary>
		private void LoadModelImpl(System.Guid uidOrder, Renletec.DAL.Services.IOrderDAService service)
		{
			// Both models are reset first. anythingLoaded counts the sides filled from the model
			// package, whether from its model part or its geometry part.
			using (new ScopedNotifyLock(this))
			{
				using (var outputData = new MemoryStream())
				{
					LeftModel.Reset();
					RightModel.Reset();

					var anythingLoaded = 0;

					if (service.LoadModel(uidOrder, outputData))
					{
						outputData.Position = 0;

						using (var packageReader = new Rig.Interop.Resources.ZipResourceAccessor(outputData, leaveOpen: true))
						using (var reader = CompositeModelReader.Create(packageReader))
						{
							if (LoadModel(LeftModel, reader, CompositeModelPart.LeftModel, CompositeModelPart.LeftGeometry))
								System.Threading.Interlocked.Increment(ref anythingLoaded);
							if (LoadModel(RightModel, reader, CompositeModelPart.RightModel, CompositeModelPart.RightGeometry))
								System.Threading.Interlocked.Increment(ref anythingLoaded);
						}
					}

					// if no actual model was loaded, create it from the raw geometry which is stored beside the model
					if (0 == anythingLoaded)
					{
						// With nothing in the model package, the models are built from the
						// entity's own geometry, which is fetched first if needed; a side with
						// invalid geometry keeps its reset model.
						if (!GeometryLoaded)
							LoadGeometryImpl(uidOrder, service);

						LoadModelFromGeometry(LeftGeometry, LeftModel);
						LoadModelFromGeometry(RightGeometry, RightModel);
					}

					// The flag is set even when nothing was found, so an order without models is
					// not fetched again on each call.
					m_isModelLoaded = true;
				}
			}

			// Loaded content is accepted so that fetching it does not show up as a user change.
			AcceptMemberChanges("LeftModel");
			AcceptMemberChanges("RightModel");
		}

		/// <summary>
		/// implements the actual geometry loading; assumes that the lock is already set
		/// </summary>
		private void LoadGeometryImpl(System.Guid uidOrder, Renletec.DAL.Services.IOrderDAService service)
		{
			// Notify locks are held on the entity and on both geometry objects while they are
			// cleared and refilled.
			using (new ScopedNotifyLock(this))
			using (new ScopedNotifyLock(LeftGeometry))
			using (new ScopedNotifyLock(RightGeometry))
			{
				using (var geometryData = new MemoryStream())
				{
					LeftGeometry.InitNew();
					RightGeometry.InitNew();

					// When the service returns false, both sides stay empty but are still flagged
					// loaded.
					if (service.LoadGeometry(uidOrder, geometryData))
					{
						geometryData.Position = 0;

						using (var packageReader = new Rig.Interop.Resources.ZipResourceAccessor(geometryData, leaveOpen: true))
						using (var reader = CompositeModelReader.Create(packageReader))
						{
							LoadGeometry(LeftGeometry, reader, CompositeModelPart.LeftGeometry);
							LoadGeometry(RightGeometry, reader, CompositeModelPart.RightGeometry);
						}
					}

					m_isGeometryLoaded = true;

					AcceptMemberChanges("LeftGeometry");
					AcceptMemberChanges("RightGeometry");
				}
			}
		}

		private MemoryStream CompressGeometry()
		{
			// Returns null when geometry is unloaded or neither side has data; the callers' using
			// statements accept null.
			if (!m_isGeometryLoaded || (!LeftGeometry.HasData && !RightGeometry.HasData))
				return null;

			var data = new MemoryStream();
			// The package writer leaves the stream open when it is disposed, so the returned
			// MemoryStream holds the written package.
			using (var packageWriter = new Rig.Interop.Resources.ZipResourceAccessor(data, leaveOpen: false))
			using (var writer = CompositeModelWriter.Create(packageWriter))
			{
				if (LeftGeometry.HasData)
				{
					// Each stream is rewound before writing, since earlier reads may have left it
					// at its end.
					LeftGeometry.Data.Position = 0;
					writer.Write(CompositeModelPart.LeftGeometry, LeftGeometry.Format, LeftGeometry.Data);
				}

				if (RightGeometry.HasData)
				{
					RightGeometry.Data.Position = 0;
					writer.Write(CompositeModelPart.RightGeometry, RightGeometry.Format, RightGeometry.Data);
				}

				// let caller dispose the stream
				return data;
			}
		}

		private MemoryStream CompressModel()
		{
			// && binds tighter than ||, so this reads: not loaded, or both sides empty.
			if (!m_isModelLoaded || !LeftModel.HasData && !RightModel.HasData)
				return null;

			var data = new MemoryStream();
			using (var packageWriter = new Rig.Interop.Resources.ZipResourceAccessor(data, leaveOpen: false))
			using (var writer = CompositeModelWriter.Create(packageWriter))
			{
				if (LeftModel.HasData)
					writer.Write(CompositeModelPart.LeftModel, LeftModel);

				if (RightModel.HasData)
					writer.Write(CompositeModelPart.RightModel, RightModel);

				// let caller dispose the stream
				return data;
			}
		}

		/// <summary>
		/// gets a descriptive string giving both milling block names delimited by a '/' or just one, if both blocks are the same
		/// </summary>
		/// <seealso cref="BlockSize"/>
		private string ResolveBlockSize()
		{
			// Stays empty when models are unloaded or neither existing model has a milling block.
			var s = string.Empty;

			lock (SyncRoot)
			{
				if (ModelLoaded)
				{
					bool hasLeft = m_state.HasFlag(State.LeftModel) && LeftModel.HasMillingBlock;
					bool hasRight = m_state.HasFlag(State.RightModel) && RightModel.HasMillingBlock;

					if (hasLeft && hasRight)
					{
						// Equal blocks give one name; different blocks give "left / right", with
						// each name from ResolveFullBlockName.
						if (LeftModel.MillingBlock.Equals(RightModel.MillingBlock))
							s = ResolveFullBlockName(LeftModel.MillingBlock);
						else
							s = string.Format("{0} / {1}", ResolveFullBlockName(LeftModel.MillingBlock), ResolveFullBlockName(RightModel.MillingBlock));
					}
					else if (hasLeft)
						s = ResolveFullBlockName(LeftModel.MillingBlock);
					else if (hasRight)
						s = ResolveFullBlockName(RightModel.MillingBlock);
				}
			}

			return s;
		}

		private static string ResolveFullBlockName(MillBlockInstance block)
		{
			// A null block yields an empty name rather than throwing.
			return block == null
				? string.Empty
				: block.DisplayName;
		}

		#endregion

		#region ILazyInitPropertyHost impl

		public void PropertyObjectCreated(string propertyName)
		{
			// Null or empty names are ignored; matching is exact and case-sensitive, and any other
			// property name changes nothing.
			if (string.IsNullOrEmpty(propertyName))
			{
				return;
			}

			if (propertyName.Equals("LeftModel", StringComparison.Ordinal))
			{
				m_state |= State.LeftModel;
			}
			else if (propertyName.Equals("RightModel", StringComparison.Ordinal))
			{
				m_state |= State.RightModel;
			}
		}

		public void PropertyObjectDestroyed(string propertyName)
		{
			if (string.IsNullOrEmpty(propertyName))
			{
				return;
			}

			if (propertyName.Equals("LeftModel", StringComparison.Ordinal))
			{
				// Clears the bit so later Reset, Dispose and block name code skip the destroyed
				// model.
				m_state &= ~State.LeftModel;
			}
			else if (propertyName.Equals("RightModel", StringComparison.Ordinal))
			{
				m_state &= ~State.RightModel;
			}
		}

		#endregion

		/// <summary>
		/// Instances come only from derived types, since the class is abstract.
		/// </summary>
		protected OrderEntity()
		{
		}

		#region serialization

		// this class does not include order geometry and models

		public System.Xml.XmlDocument WriteXml()
		{
			// The dates and the delivery address are added only when set or non-empty, while Pairs
			// and Weight are always written.
			var doc = Xml.XmlEntityExtensions.CreateDocument("OrderExchange", Renletec.Common.Xml.XmlConstants.kXmlOrderExchangeUri);
			Renletec.Common.Xml.XmlNodeExtensions.WriteGuid(Renletec.Common.Xml.XmlNodeExtensions.AddElement(doc.DocumentElement, "UID"), Uid);
			Renletec.Common.Xml.XmlNodeExtensions.WriteGuid(Renletec.Common.Xml.XmlNodeExtensions.AddElement(doc.DocumentElement, "UIDClient"), UidClient);
			Renletec.Common.Xml.XmlNodeExtensions.WriteString(Renletec.Common.Xml.XmlNodeExtensions.AddElement(doc.DocumentElement, "OrderID"), Id);
			Renletec.Common.Xml.XmlNodeExtensions.WriteString(Renletec.Common.Xml.XmlNodeExtensions.AddElement(doc.DocumentElement, "SourceID"), SourceId);
			Xml.XmlEntityExtensions.WriteCreationInfo(Renletec.Common.Xml.XmlNodeExtensions.AddElement(doc.DocumentElement, "CreationInfo"), CreationInfo);
			if (GeometryDate.HasValue)
				Renletec.Common.Xml.XmlNodeExtensions.WriteDateTime(Renletec.Common.Xml.XmlNodeExtensions.AddElement(doc.DocumentElement, "GeometryDate"), GeometryDate.Value);
			if (ModelDate.HasValue)
				Renletec.Common.Xml.XmlNodeExtensions.WriteDateTime(Renletec.Common.Xml.XmlNodeExtensions.AddElement(doc.DocumentElement, "ModelDate"), ModelDate.Value);
			if (DueDate.HasValue)
				Renletec.Common.Xml.XmlNodeExtensions.WriteDateTime(Renletec.Common.Xml.XmlNodeExtensions.AddElement(doc.DocumentElement, "DueDate"), DueDate.Value);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "Kind", Kind);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "Responsible", Responsible);
			Renletec.Common.Xml.XmlNodeExtensions.WriteInt(Renletec.Common.Xml.XmlNodeExtensions.AddElement(doc.DocumentElement, "Pairs"), Pairs);
			if (!DeliveryAddress.IsEmpty())
				Xml.XmlEntityExtensions.WriteCompanyAddress(Renletec.Common.Xml.XmlNodeExtensions.AddElement(doc.DocumentElement, "DeliveryAddress"), DeliveryAddress);
			Renletec.Common.Xml.XmlNodeExtensions.WriteFloat(Renletec.Common.Xml.XmlNodeExtensions.AddElement(doc.DocumentElement, "Weight"), Weight);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "AttPhysician", AttPhysician);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "Pathology", Pathology);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "Prescreption", Prescreption);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "ShoeState", ShoeState);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "ShoeType", ShoeType);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "ShoeSize", ShoeSize);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "ShoeManufacturer", ShoeManufacturer);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "ShoeModel", ShoeModel);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "ExtraInfo", ExtraInfo);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "ModelNote", ModelNote);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "InventoryTag", InventoryTag);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "BlockType", BlockType);
			Xml.XmlEntityExtensions.WriteOptionalString(doc.DocumentElement, "BlockCover", BlockCover);
			return doc;
		}

		public void ReadXml(System.IO.Stream xml)
		{
			// LoadDocument returns a pair: Item1 is the document and Item2 is the namespace
			// manager that resolves the "entity:" prefix in every SelectSingleNode query.
			var doc = Xml.XmlEntityExtensions.LoadDocument(xml, Renletec.Common.Xml.XmlConstants.kXmlOrderExchangeUri, Renletec.Common.Xml.XmlConstants.kXsdOrderExchangeFileName);

			lock (SyncRoot)
			{
				using (new ScopedNotifyLock(this))
				{
					Uid = Renletec.Common.Xml.XmlNodeExtensions.ReadGuid(doc.Item1.DocumentElement.SelectSingleNode("entity:UID", doc.Item2));
					UidClient = Renletec.Common.Xml.XmlNodeExtensions.ReadGuid(doc.Item1.DocumentElement.SelectSingleNode("entity:UIDClient", doc.Item2));
					Id = Renletec.Common.Xml.XmlNodeExtensions.ReadString(doc.Item1.DocumentElement.SelectSingleNode("entity:OrderID", doc.Item2));
					SourceId = Renletec.Common.Xml.XmlNodeExtensions.ReadString(doc.Item1.DocumentElement.SelectSingleNode("entity:SourceID", doc.Item2));
					Xml.XmlEntityExtensions.ReadCreationInfo(doc.Item1.DocumentElement.SelectSingleNode("entity:CreationInfo", doc.Item2), CreationInfo, doc.Item2);
					Xml.XmlEntityExtensions.ReadCompanyAddress(doc.Item1.DocumentElement.SelectSingleNode("entity:DeliveryAddress", doc.Item2), DeliveryAddress, doc.Item2);
					GeometryDate = Xml.XmlEntityExtensions.ReadOptionalDate(doc.Item1.DocumentElement, "entity:GeometryDate", doc.Item2);
					ModelDate = Xml.XmlEntityExtensions.ReadOptionalDate(doc.Item1.DocumentElement, "entity:ModelDate", doc.Item2);
					DueDate = Xml.XmlEntityExtensions.ReadOptionalDate(doc.Item1.DocumentElement, "entity:DueDate", doc.Item2);
					Kind = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:Kind", doc.Item2);
					Responsible = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:Responsible", doc.Item2);
					// A missing Pairs element reads as 0 here, not the 1 that InitNew uses.
					Pairs = Renletec.Common.Xml.XmlNodeExtensions.ReadInt(doc.Item1.DocumentElement.SelectSingleNode("entity:Pairs", doc.Item2), 0);
					Weight = Renletec.Common.Xml.XmlNodeExtensions.ReadFloat(doc.Item1.DocumentElement.SelectSingleNode("entity:Weight", doc.Item2), (float)0.0);
					AttPhysician = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:AttPhysician", doc.Item2);
					Pathology = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:Pathology", doc.Item2);
					Prescreption = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:Prescreption", doc.Item2);
					ShoeState = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:ShoeState", doc.Item2);
					ShoeType = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:ShoeType", doc.Item2);
					ShoeSize = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:ShoeSize", doc.Item2);
					ShoeManufacturer = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:ShoeManufacturer", doc.Item2);
					ShoeModel = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:ShoeModel", doc.Item2);
					ExtraInfo = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:ExtraInfo", doc.Item2);
					ModelNote = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:ModelNote", doc.Item2);
					InventoryTag = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:InventoryTag", doc.Item2);
					BlockType = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:BlockType", doc.Item2);
					BlockCover = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:BlockCover", doc.Item2);

					// Geometry and models are not part of this XML, so both are marked unloaded;
					// Save then leaves them out until they are fetched.
					m_isGeometryLoaded = false;
					m_isModelLoaded = false;

					// Accepted at the end so that values just read are not reported as pending
					// changes.
					AcceptChanges();
				}
			}
		}

		/// <summary>
		/// reads (De-Serializes) an order from the given XML stream without actually creating an OrderEntity
		/// </summary>
		/// <param name="xml">the input stream from which we read the XML</param>
		/// <returns>the deserialized order fragment</returns>
		public static OrderItem ReadXmlAsOrderItem(System.IO.Stream xml)
		{
			var doc = Xml.XmlEntityExtensions.LoadDocument(xml, Renletec.Common.Xml.XmlConstants.kXmlOrderExchangeUri, Renletec.Common.Xml.XmlConstants.kXsdOrderExchangeFileName);
			// Builds a lightweight OrderItem from a subset of the fields, taking the creation date
			// from the nested xch:CreationDate and the delivery name from the address's
			// xch:CompanyName.
			return new OrderItem
			{
				Uid = Renletec.Common.Xml.XmlNodeExtensions.ReadGuid(doc.Item1.DocumentElement.SelectSingleNode("entity:UID", doc.Item2)),
				Id = Renletec.Common.Xml.XmlNodeExtensions.ReadString(doc.Item1.DocumentElement.SelectSingleNode("entity:OrderID", doc.Item2)),
				CreationDate = Renletec.Common.Xml.XmlNodeExtensions.ReadDateTime(doc.Item1.DocumentElement.SelectSingleNode("entity:CreationInfo/xch:CreationDate", doc.Item2)),
				GeometryDate = Xml.XmlEntityExtensions.ReadOptionalDate(doc.Item1.DocumentElement, "entity:GeometryDate", doc.Item2),
				DueDate = Xml.XmlEntityExtensions.ReadOptionalDate(doc.Item1.DocumentElement, "entity:DueDate", doc.Item2),
				Kind = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:Kind", doc.Item2),
				Responsible = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:Responsible", doc.Item2),
				DeliveryName = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:DeliveryAddress/xch:CompanyName", doc.Item2),
				ShoeType = Xml.XmlEntityExtensions.ReadOptionalString(doc.Item1.DocumentElement, "entity:ShoeType", doc.Item2),
				Pairs = Renletec.Common.Xml.XmlNodeExtensions.ReadInt(doc.Item1.DocumentElement.SelectSingleNode("entity:Pairs", doc.Item2), 0)
			};
		}

		#endregion
	}
}
