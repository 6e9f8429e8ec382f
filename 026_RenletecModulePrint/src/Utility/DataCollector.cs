/*
 * Fills the Report tables of client, order and production data sets from lists of locators. Each
 * entity is looked up through its own cache, and each image column is filled with an integer id
 * from a shared image cache. The image helpers register a key with a loader method, and the
 * loaders write photos or rendered JPEGs into a per-session temp folder, so Initialize must set
 * that folder before any image is loaded. GetImageDS later turns an id back into image bytes,
 * optionally cropped by margins given in millimetres. The static CreateLocatorList overloads build
 * the locator lists, and Dispose releases the caches and deletes the temp folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Rig.Interop;                                          // PropertyManagerExtensions
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources;
using static Rig.Interop.Wpf.OfflineView;
using Rig.RenderFarm;
using Rig.RenderFarm.RenderTasks;

using Renletec.Common.Utility;                                   // PathExtensions
using Renletec.DAL;
using Renletec.DAL.IO;
using Renletec.DAL.Models;
using Renletec.DAL.Services;
using Renletec.Module.Print.DataSources;

namespace Renletec.Module.Print.Utility
{
    /// <summary>
    /// Class <c>DataCollector</c> implements the IDisposable interface, but
    /// internally holds only managed resources. For convenience sake it opts
    /// out of the regular dispose pattern.
    /// </summary>
    internal sealed class DataCollector : IDisposable
    {
        /// <summary>
        /// Converts millimetres to inches: 25.4 mm * 0.0393701 ≈ 1.0 in. CalculatePixelCrop
        /// multiplies the result by DPI to get pixels.
        /// </summary>
        private const double kInchFactor = 0.0393701;  // [in/mm]    

        /// <summary>
        /// Fixed for the lifetime of the collector, so every file of one collector goes into one
        /// folder named after this id. A second collector gets a different folder.
        /// </summary>
        private readonly Guid m_sessionId = Guid.NewGuid();
        /// <summary>
        /// The entity caches are built in the constructor from the matching data access services of
        /// the context manager. Dispose disposes them.
        /// </summary>
        private readonly ClientEntityCache m_clientCache;
        private readonly OrderEntityCache m_orderCache;
        private readonly ProductionEntityCache m_productionCache;
        /// <summary>
        /// Maps keys to integer image ids. The Collect rows store these ids, GetImageDS resolves
        /// them, and Dispose disposes the cache.
        /// </summary>
        private readonly ImageCache m_imageCache = new ImageCache();
        private readonly ContextManager m_contextManager;

        /// <summary>
        /// Stays null until Initialize runs. Every loader combines its file path with this value.
        /// Dispose resets it to null after deleting the folder.
        /// </summary>
        private string m_tempRoot;

        #region Constructor and Destructor Members

        /// <summary>
        /// Keeps the context manager because it is needed later for the workflow manager and for
        /// loading photos, order models and mill meshes.
        /// </summary>
        public DataCollector(ContextManager contextManager)
        {
            m_clientCache = new ClientEntityCache(contextManager.ClientDAService);
            m_orderCache = new OrderEntityCache(contextManager.OrderDAService);
            m_productionCache = new ProductionEntityCache(contextManager.ProductionDAService);
            m_contextManager = contextManager;
        }

        #endregion

        public string TempFolder { get { return m_tempRoot; } }

        #region Public Methods

        /// <summary>
        /// Builds the path tempFolder/PrintSpool/&lt;session id&gt;. Because the session id never
        /// changes, a repeated call targets the same folder and only creates it when it is missing.
        /// </summary>
        public void Initialize(string tempFolder)
        {
            // create the unique temp folder
            m_tempRoot = PathExtensions.Combine(tempFolder, "PrintSpool", m_sessionId.ToString());

            if (!Directory.Exists(m_tempRoot))
            {
                Directory.CreateDirectory(m_tempRoot);
            }
        }

        /// <summary>
        /// Adds one Report row for each locator whose client is found. Missing clients are skipped,
        /// so the returned count can be lower than the number of locators. Duplicate locators
        /// produce duplicate rows.
        /// </summary>
        public int Collect(ClientDS dataSet, IEnumerable<ExchangeDataLocator> source)
        {
            int count = 0;

            DataTable reportTable = dataSet.Report;

            foreach (var locator in source)
            {
                // Only UidClient is read here, so locators built from orders or productions also
                // work for a client report.
                ClientEntity client = m_clientCache.GetEntity(locator.UidClient);

                if (client != null)
                {
                    DataRow row = reportTable.NewRow();

                    MapHelper.MapObject(client, row);

                    // Stores the image cache id rather than the photo itself. The report resolves
                    // this id later through GetImageDS.
                    row["ClientPhotoId"] = GetClientPhotoId(client.Uid);

                    reportTable.Rows.Add(row);

                    ++count;
                }
            }

            return count;
        }


        /// <summary>
        /// Only locators that carry an order uid, and whose client and order are both found,
        /// produce a row. All other locators are skipped without error.
        /// </summary>
        public int Collect(OrderDS dataSet, IEnumerable<ExchangeDataLocator> source)
        {
            int count = 0;

            DataTable reportTable = dataSet.Report;

            foreach (var locator in source)
            {
                if (locator.UidOrder != null)
                {
                    ClientEntity client = m_clientCache.GetEntity(locator.UidClient);

                    if (client != null)
                    {
                        OrderEntity order = m_orderCache.GetEntity(locator.UidOrder.Value);

                        if (order != null)
                        {
                            DataRow row = reportTable.NewRow();

                            MapHelper.MapObject(client, row);
                            MapHelper.MapObject(order, row);

                            row["ClientPhotoId"] = GetClientPhotoId(client.Uid);
                            // Index 0 selects the primary parts and index 1 selects the opposite
                            // parts in kPartMapping when LoadOrderModel runs.
                            row["OrderLeftModelId"] = GetOrderModelId(order.Uid, 0);
                            row["OrderRightModelId"] = GetOrderModelId(order.Uid, 1);

                            reportTable.Rows.Add(row);

                            ++count;
                        }
                    }
                }
            }

            return count;
        }


        /// <summary>
        /// Needs all three uids on the locator and all three entities to be found. A locator built
        /// from a client or an order search item has no production uid and is skipped.
        /// </summary>
        public int Collect(ProductionDS dataSet, IEnumerable<ExchangeDataLocator> source)
        {
            int count = 0;

            DataTable reportTable = dataSet.Report;

            foreach (var locator in source)
            {
                if (locator.UidOrder != null)
                {
                    if (locator.UidProduction != null)
                    {
                        ClientEntity client = m_clientCache.GetEntity(locator.UidClient);

                        if (client != null)
                        {
                            OrderEntity order = m_orderCache.GetEntity(locator.UidOrder.Value);

                            if (order != null)
                            {
                                ProductionEntity production = m_productionCache.GetEntity(locator.UidProduction.Value);

                                if (production != null)
                                {
                                    DataRow row = reportTable.NewRow();

                                    MapHelper.MapObject(client, row);
                                    MapHelper.MapObject(order, row);
                                    // Unlike the client and order mappings, the production mapping
                                    // also receives the workflow manager from the context.
                                    MapHelper.MapObject(production, m_contextManager.WorkflowManager, row);

                                    row["ClientPhotoId"] = GetClientPhotoId(client.Uid);
                                    row["OrderLeftModelId"] = GetOrderModelId(order.Uid, 0);
                                    row["OrderRightModelId"] = GetOrderModelId(order.Uid, 1);
                                    // LoadProductionMesh maps index 0 to MillMesh and index 1 to
                                    // MillMeshOpposite.
                                    row["ProductionLeftMeshId"] = GetProductionMeshId(production.Uid, 0);
                                    row["ProductionRightMeshId"] = GetProductionMeshId(production.Uid, 1);

                                    reportTable.Rows.Add(row);

                                    ++count;
                                }
                            }
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Returns a data set holding at most one ImageCache row. The set is empty for a negative
        /// id or when no data exists for the requested type.
        /// </summary>
        public ImageCacheDS GetImageDS(int imageId, Rect? cropRect, PrintImageType imageType)
        {
            ImageCacheDS dataSet = new ImageCacheDS();

            // A negative id is treated as "no image", so the caller gets an empty data set instead
            // of an exception.
            if (0 > imageId)
                return dataSet;

            // The cache entry hands out data per PrintImageType. A null result means that type
            // could not be produced for this entry.
            ImageCacheData imageData = m_imageCache[imageId].GetImageData(imageType);

            if (imageData == null)
                return dataSet;

            // Without a crop, the stored file bytes are passed through unchanged, together with
            // their stored MIME type, DPI and pixel size.
            if (cropRect == null)
            {
                dataSet.ImageCache.AddImageCacheRow(File.ReadAllBytes(imageData.FilePath),
                    imageData.MimeType, imageData.DpiX, imageData.DpiY, imageData.PixelWidth, imageData.PixelHeight);
            }
            else
            {
                // The crop rectangle holds four margins in millimetres, not a target rectangle;
                // see CalculatePixelCrop for how they become pixels.
                Int32Rect pixelCrop = CalculatePixelCrop(cropRect.Value, imageData);

                using (FileStream stream = new FileStream(imageData.FilePath, FileMode.Open, FileAccess.Read))
                {
                    // With BitmapCacheOption.None the pixels are decoded on demand. For that
                    // reason the crop and the JPEG encoding both happen inside this using block,
                    // while the file stream is still open.
                    BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);

                    // Only the first frame is cropped, so any further frames of a multi-frame file
                    // are dropped.
                    var croppedBitmap = new CroppedBitmap(decoder.Frames[0], pixelCrop);

                    using (MemoryStream targetStream = new MemoryStream())
                    {
                        // empty the targetStream if it has been used before
                        targetStream.SetLength(0);

                        var jpegEncoder = new JpegBitmapEncoder
                        {
                            QualityLevel = 100,
                            Frames = 
                            {
                                BitmapFrame.Create(croppedBitmap)
                            }
                        };

                        jpegEncoder.Save(targetStream);

                        // The cropped image is always re-encoded as JPEG at quality 100. It keeps
                        // the source DPI but reports the cropped pixel size.
                        dataSet.ImageCache.AddImageCacheRow(targetStream.ToArray(), "image/jpeg", imageData.DpiX, imageData.DpiY, pixelCrop.Width, pixelCrop.Height);
                    }
                }
            }

            return dataSet;
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Picks the converter from the runtime element type of the source, giving one locator per
        /// item in source order. Any other source type returns null, so callers must check the
        /// result.
        /// </summary>
        public static IList<ExchangeDataLocator> CreateLocatorList(IEnumerable source)
        {
            IList<ExchangeDataLocator> result = null;

            if (source is IEnumerable<ClientSearchItem> clientList)
            {
                result = CreateLocatorListImpl(clientList, ClientToLocator);
            }
            else if (source is IEnumerable<OrderSearchItem> orderList)
            {
                result = CreateLocatorListImpl(orderList, OrderToLocator);
            }
            else if (source is IEnumerable<ProductionSearchItem> productionList)
            {
                result = CreateLocatorListImpl(productionList, ProductionToLocator);
            }

            return result;
        }


        /// <summary>
        /// Transform the given source of search items to locator items
        // and ensure distinct entries according to the target report.
        /// </summary>
        /// <remarks>
        /// For reporting multiple items of the same entity, all sources
        /// have to contain <i>all</i> single items. However if the same
        /// entity and a container entity takes part in the source, there
        /// are possible duplicates that should be removed.
        /// </remarks>
        public static IList<ExchangeDataLocator> CreateLocatorList(IEnumerable source, ReportType targetReport)
        {
            // When the target report matches the source level, there is one locator per item. When
            // the target is coarser, locators are made distinct by client or order uid. A finer
            // target returns null, for example client items for an order report. Example: three
            // productions of two orders of one client give 3, 2 or 1 locators for a Production,
            // Order or Client report.
            IList<ExchangeDataLocator> result = null;

            if (source is IEnumerable<ClientSearchItem> clientList)
            {
                if (targetReport == ReportType.Client)
                {
                    result = CreateLocatorList(source);
                }
            }
            else if (source is IEnumerable<OrderSearchItem> orderList)
            {
                if (targetReport == ReportType.Order)
                {
                    result = CreateLocatorList(source);
                }
                else if (targetReport == ReportType.Client)
                {
                    // The first order of each client is kept. Its locator still carries the order
                    // uid, but client Collect reads only UidClient.
                    result = CreateDistinctLocatorList(orderList, o => o.UidClient, OrderToLocator);
                }
            }
            else if (source is IEnumerable<ProductionSearchItem> productionList)
            {
                if (targetReport == ReportType.Production)
                {
                    result = CreateLocatorList(source);
                }
                else if (targetReport == ReportType.Order)
                {
                    result = CreateDistinctLocatorList(productionList, p => p.UidOrder, ProductionToLocator);
                }
                else if (targetReport == ReportType.Client)
                {
                    result = CreateDistinctLocatorList(productionList, p => p.UidClient, ProductionToLocator);
                }
            }

            return result;
        }


        /// <summary>
        /// Transform a given source of order items to a locator items source matching the target report.
        /// </summary>
        public static IList<ExchangeDataLocator> CreateLocatorList(IEnumerable<OrderItem> source, ContextManager context, ReportType targetReport)
        {
            // Every locator takes its client uid from the context, not from the item. Any target
            // other than Order or Client returns null.
            IList<ExchangeDataLocator> result = null;

            if (targetReport == ReportType.Order)
            {
                result = CreateLocatorListImpl(source, item => OrderToLocator(item, context));
            }
            else if (targetReport == ReportType.Client)
            {
                // The key selector returns the same context uid for every item. As a result, only
                // the first item is converted, and a non-empty source yields exactly one locator.
                result = CreateDistinctLocatorList(source, _ => context.UidClient, item => OrderToLocator(item, context));
            }

            return result;
        }


        /// <summary>
        /// Transform a given source of production items to a locator items source matching the target report.
        /// </summary>
        public static IList<ExchangeDataLocator> CreateLocatorList(IEnumerable<ProductionItem> source, ContextManager context, ReportType targetReport)
        {
            // Client and order uids come from the context. Any target other than Production, Order
            // or Client returns null.
            IList<ExchangeDataLocator> result = null;

            if (targetReport == ReportType.Production)
            {
                result = CreateLocatorListImpl(source, item => ProductionToLocator(item, context));
            }
            else if (targetReport == ReportType.Order)
            {
                // Because the key is the constant context order uid, at most one locator is
                // produced here. The same holds for the Client branch below.
                result = CreateDistinctLocatorList(source, _ => context.UidOrder, item => ProductionToLocator(item, context));
            }
            else if (targetReport == ReportType.Client)
            {
                result = CreateDistinctLocatorList(source, _ => context.UidClient, item => ProductionToLocator(item, context));
            }

            return result;
        }

        /// <summary>
        /// Checks the same element types in the same order as CreateLocatorList, so both methods
        /// agree on which level a source belongs to.
        /// </summary>
        public static ReportType ReportTypeFromSourceType(IEnumerable source)
        {
            if (source is IEnumerable<ClientSearchItem>)
                return ReportType.Client;

            if (source is IEnumerable<OrderSearchItem>)
                return ReportType.Order;

            if (source is IEnumerable<ProductionSearchItem>)
                return ReportType.Production;

            // Any other element type, or a plain untyped collection, ends up here.
            return ReportType.Unknown;
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Keeps the source order and every duplicate, with exactly one locator per item.
        /// </summary>
        private static IList<ExchangeDataLocator> CreateLocatorListImpl<T>(
            IEnumerable<T> source, Func<T, ExchangeDataLocator> converter)
        {
            var result = new List<ExchangeDataLocator>();

            foreach (T item in source)
            {
                result.Add(converter(item));
            }

            return result;
        }


        /// <summary>
        /// Keeps only the first item for each key, in source order. Later items with the same key
        /// are never passed to the converter. Example: keys A, B, A give the locators of items 1
        /// and 2.
        /// </summary>
        private static IList<ExchangeDataLocator> CreateDistinctLocatorList<T>(
            IEnumerable<T> source, Func<T, Guid> pkGetter, Func<T, ExchangeDataLocator> converter)
        {
            var result = new List<ExchangeDataLocator>();

            // Records the keys already seen, so the duplicate check does not rescan the result
            // list.
            var set = new HashSet<Guid>();

            foreach (T item in source)
            {
                Guid uid = pkGetter(item);

                if (!set.Contains(uid))
                {
                    result.Add(converter(item));
                    set.Add(uid);
                }
            }

            return result;
        }

        /// <summary>
        /// Leaves the order and production uids null, so the order and production Collect overloads
        /// skip such locators.
        /// </summary>
        private static ExchangeDataLocator ClientToLocator(ClientSearchItem item)
        {
            return new ExchangeDataLocator { UidClient = item.Uid };
        }

        private static ExchangeDataLocator OrderToLocator(OrderSearchItem item)
        {
            return new ExchangeDataLocator { UidClient = item.UidClient, UidOrder = item.Uid };
        }

        private static ExchangeDataLocator OrderToLocator(OrderItem item, ContextManager context)
        {
            // The client uid comes from the context, because order items are taken as belonging to
            // the context's client.
            return new ExchangeDataLocator { UidClient = context.UidClient, UidOrder = item.Uid };
        }

        private static ExchangeDataLocator ProductionToLocator(ProductionSearchItem item)
        {
            return new ExchangeDataLocator { UidClient = item.UidClient, UidOrder = item.UidOrder, UidProduction = item.Uid };
        }

        private static ExchangeDataLocator ProductionToLocator(ProductionItem item, ContextManager context)
        {
            // Both parent uids come from the context, so all production items are taken as
            // belonging to the current client and order.
            return new ExchangeDataLocator { UidClient = context.UidClient, UidOrder = context.UidOrder, UidProduction = item.Uid };
        }

        /// <summary>
        /// Looks up the key built from the client uid alone. A non-negative id means the photo is
        /// already mapped. Otherwise the key is added with LoadClientPhoto as its loader, and the
        /// new id is returned.
        /// </summary>
        private int GetClientPhotoId(Guid uidClient)
        {
            ImageCacheKey key = new ImageCacheKey(uidClient);

            int imageId = m_imageCache.GetImageId(key);

            if (0 <= imageId)
                return imageId;

            // not found, add the client's photo to the cache and that mapping
            return m_imageCache.AddImageMapping(key, LoadClientPhoto);
        }


        /// <summary>
        /// The key combines the order uid with the side index, so the two sides of one order get
        /// separate ids.
        /// </summary>
        private int GetOrderModelId(Guid uidOrder, int idx)
        {
            ImageCacheKey key = new ImageCacheKey(uidOrder, idx);

            int imageId = m_imageCache.GetImageId(key);

            if (0 <= imageId)
                return imageId;

            // not found, add the order model to the cache and that mapping
            return m_imageCache.AddImageMapping(key, LoadOrderModel);
        }


        /// <summary>
        /// Uses the same lookup-or-map pattern as the order models, with LoadProductionMesh as the
        /// loader.
        /// </summary>
        private int GetProductionMeshId(Guid uidProduction, int idx)
        {
            ImageCacheKey key = new ImageCacheKey(uidProduction, idx);

            int imageId = m_imageCache.GetImageId(key);

            if (0 <= imageId)
                return imageId;

            // not found, add the production mesh to the cache and that mapping
            return m_imageCache.AddImageMapping(key, LoadProductionMesh);
        }


        /// <summary>
        /// Writes the client photo to a temp file with prefix 'c'. The file name always uses
        /// Default, so every image type of one client shares a single file. When the photo fails to
        /// load or cannot be read as image data, the method returns null.
        /// </summary>
        private ImageCacheData LoadClientPhoto(ImageCacheKey key, PrintImageType imageType)
        {
            var filePath = PathExtensions.Combine(m_tempRoot, FormatFileName('c', key, PrintImageType.Default));

            ImageCacheData result = null;

            // FileMode.Create truncates any earlier file of the same name. The file exists on disk
            // even when no photo can be loaded.
            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
            {
                if (ClientEntity.LoadPhoto(key.Uid, stream, m_contextManager.ClientDAService))
                {
                    // Flushing and rewinding let ImageCacheData read the photo from its first
                    // byte.
                    stream.Flush();
                    stream.Position = 0;

                    try
                    {
                        result = new ImageCacheData(stream)
                        {
                            FilePath = filePath
                        };
                    }
                    catch (Exception)
                    {
                        // ignore errors and continue
                    }
                }
            }

            // Runs after the using block has closed the stream, so the file is no longer held open
            // when it is deleted.
            if (result == null)
            {
                File.Delete(filePath);
            }

            return result;
        }

        /// <summary>
        /// Load an order model and generate a dedicated rendering.
        /// </summary>
        /// <remarks>
        /// Only one part of the order model is rendered, as part of it's
        /// mapping information, the other part is contained too.
        /// </remarks>
        private ImageCacheData LoadOrderModel(ImageCacheKey key, PrintImageType imageType)
        {
            // The key's ImageIndex must be 0 or 1. Any other value throws IndexOutOfRangeException
            // on this array access.
            var mappingInfo = kPartMapping[key.ImageIndex];
            ImageCacheData result = null;

            // Stays without a value until some container holds a matching part. If none is found,
            // nothing is rendered and null is returned.
            CompositeModelPart? partType = new CompositeModelPart?();

            // Default is handled as Model, so it takes the model-first search below.
            if (imageType == PrintImageType.Default)
                imageType = PrintImageType.Model;

            using (MemoryStream stream = new MemoryStream())
            {
                // order models are loaded to the stream, not saved on disk
                if (m_contextManager.OrderDAService.LoadModel(key.Uid, stream))
                {
                    using (var resAccessor = new ZipResourceAccessor(stream, true))
                    {
                        using (var reader = CompositeModelReader.Create(resAccessor))
                        {
                            // Search order: first the model part in the model container (only for
                            // Model or RAWModel), then the geo part in the model container, then
                            // the geo part in the geometry container. Example: Model on index 1,
                            // with only DigiDataOpposite in the model container, selects
                            // DigiDataOpposite.
                            if (imageType == PrintImageType.Model || imageType == PrintImageType.RAWModel)
                            {
                                // prefer model part thru geo part, go model oriented
                                if (reader.ContainsModelPart(mappingInfo.ModelPart))
                                {
                                    partType = mappingInfo.ModelPart;
                                }
                            }

                            // Non-model image types start here directly and look only for the geo
                            // part.
                            if (!partType.HasValue)
                            {
                                // prefer geo part thru model part
                                if (reader.ContainsModelPart(mappingInfo.GeoPart))
                                {
                                    partType = mappingInfo.GeoPart;
                                }
                            }
                        }
                    }
                }

                // if not found in model, look in OrderGeometry too
                if (!partType.HasValue)
                {
                    // The stream is emptied before the geometry is loaded into it. From here on,
                    // rendering reads whichever container was loaded last, which is the one where
                    // the part was found.
                    stream.SetLength(0);

                    // When the geometry cannot be loaded, the part stays unset and the method
                    // returns null.
                    if (m_contextManager.OrderDAService.LoadGeometry(key.Uid, stream))
                    {
                        using (var resAccessor = new ZipResourceAccessor(stream, true))
                        {
                            using (var reader = CompositeModelReader.Create(resAccessor))
                            {
                                if (reader.ContainsModelPart(mappingInfo.GeoPart))
                                {
                                    partType = mappingInfo.GeoPart;
                                }
                            }
                        }
                    }
                }

                // Rendering reopens the same in-memory container, so the model or geometry is not
                // loaded from the service again.
                if (partType.HasValue)
                {
                    // rewind the stream before rendering by the stream
                    stream.Position = 0;

                    // load the found part and render it
                    using (var resAccessor = new ZipResourceAccessor(stream, true))
                    {
                        using (var reader = CompositeModelReader.Create(resAccessor))
                        {
                            using (var task = CreateRenderTask(reader, partType.Value, imageType))
                            {
                                result = RenderImageAndCache(task, key, imageType);
                            }

                            // see wheter the mapped opposite part also exists in this container
                            var oppositeKey = new ImageCacheKey(key.Uid, key.ImageIndex ^ 1);

                            // XOR with 1 turns index 0 into 1 and 1 into 0. The opposite side is
                            // rendered only if its key has already been mapped, which yields a
                            // non-negative id here.
                            var oppositeIndex = m_imageCache.GetImageId(oppositeKey);

                            if (0 <= oppositeIndex)
                            {
                                var opposite = m_imageCache[oppositeIndex];

                                // The other side may already be mapped but not yet rendered; when
                                // its data sits in the open container, it is rendered now so it
                                // never has to be loaded again, and SetIfNotResolved keeps any
                                // result that got there first.
                                if (!opposite.IsResolved(imageType) && reader.ContainsModelPart(GetOppositePartTo(partType.Value)))
                                {
                                    // The opposite side is rendered with the same image type and
                                    // stored under its own key, so its file name differs only in
                                    // the index.
                                    using (var task = CreateRenderTask(reader, GetOppositePartTo(partType.Value), imageType))
                                    {
                                        var imageData = RenderImageAndCache(task, oppositeKey, imageType);

                                        opposite.SetIfNotResolved(imageType, imageData);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Model parts are read into a ModelRenderTask, and RAWModel additionally sets
        /// view/show_raw. Digitizer data and mill meshes are read as raw bytes plus their format
        /// string and handed to RenderTaskFactory. Any other part throws ArgumentException.
        /// </summary>
        private RenderTask CreateRenderTask(CompositeModelReader reader, CompositeModelPart part, PrintImageType imageType)
        {
            switch (part)
            {
                case CompositeModelPart.Model:
                case CompositeModelPart.ModelOpposite:
                    {
                        var task = new ModelRenderTask<DesignModel>();

                        // Reads the model data straight into the task's model object, so the task
                        // owns what it will render.
                        reader.Read(part, (DigiModel)task.Model);

                        if (imageType == PrintImageType.RAWModel)
                        {
                            task.Model.Properties.Value("view/show_raw", true);
                        }

                        return task;
                    }

                case CompositeModelPart.DigiData:
                case CompositeModelPart.DigiDataOpposite:
                    {
                        string format = reader.ReadFormat(part);

                        using (var stream = new MemoryStream())
                        {
                            reader.Read(part, stream);

                            // The memory stream is disposed as soon as the factory call returns.
                            return RenderTaskFactory.RenderDigitizerData(stream, format);
                        }
                    }

                case CompositeModelPart.MillMesh:
                case CompositeModelPart.MillMeshOpposite:
                    {
                        string format = reader.ReadFormat(part);

                        using (var stream = new MemoryStream())
                        {
                            reader.Read(part, stream);

                            return RenderTaskFactory.RenderGeometry(stream, format);
                        }
                    }
            }

            // Also reached for any enum value not listed above.
            throw new ArgumentException("Unsupported composite model part");
        }


        /// <summary>
        /// Renders one side of a production's mill mesh. When the opposite side is already mapped
        /// and its data sits in the same container, that side is rendered too. A missing part
        /// leaves the result null, but the opposite side is still tried.
        /// </summary>
        private ImageCacheData LoadProductionMesh(ImageCacheKey key, PrintImageType imageType)
        {
            ImageCacheData result = null;
            // The requested type is replaced with Default. Every type therefore produces the same
            // Default-named file, and the opposite-side check also uses Default.
            imageType = PrintImageType.Default;

            using (var stream = new MemoryStream())
            {
                // production meshes are loaded to the stream, not saved on disk
                m_contextManager.ProductionDAService.LoadMillMesh(key.Uid, stream);

                // Index 0 selects MillMesh. Any other index selects MillMeshOpposite.
                CompositeModelPart part = (key.ImageIndex == 0
                    ? CompositeModelPart.MillMesh
                    : CompositeModelPart.MillMeshOpposite);

                using (var resAccessor = new ZipResourceAccessor(stream, true))
                {
                    using (var reader = CompositeModelReader.Create(resAccessor, true))
                    {
                        // If the requested side is missing from the container, nothing is rendered
                        // for it and the method returns null.
                        if (reader.ContainsModelPart(part))
                        {
                            using (var task = CreateRenderTask(reader, part, imageType))
                            {
                                result = RenderImageAndCache(task, key, imageType);
                            }
                        }

                        // see wheter the mapped opposite part also exists in this container
                        var oppositeKey = new ImageCacheKey(key.Uid, key.ImageIndex ^ 1);

                        // Uses the same XOR pairing as LoadOrderModel. Only an opposite key that
                        // is already mapped is considered.
                        var oppositeIndex = m_imageCache.GetImageId(oppositeKey);

                        if (0 <= oppositeIndex)
                        {
                            var opposite = m_imageCache[oppositeIndex];

                            // SetIfNotResolved keeps any image data that another path stored
                            // first.
                            if (!opposite.IsResolved(imageType))
                            {
                                part = (oppositeKey.ImageIndex == 0
                                    ? CompositeModelPart.MillMesh
                                    : CompositeModelPart.MillMeshOpposite);

                                if (reader.ContainsModelPart(part))
                                {
                                    using (var task = CreateRenderTask(reader, part, imageType))
                                    {
                                        var imageData = RenderImageAndCache(task, oppositeKey, imageType);

                                        opposite.SetIfNotResolved(imageType, imageData);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Every render uses the same settings: a white background, a grid at 25.0, 300 DPI, zoom
        /// to fit, and a size taken from the page size in pixels. The bitmap is saved as a JPEG at
        /// quality 100 into the temp folder, and the returned metadata points to that file.
        /// </summary>
        private ImageCacheData RenderImageAndCache(RenderTask renderTask, ImageCacheKey key, PrintImageType imageType)
        {
            // set rendering parameters for round trips
            renderTask.RenderScale = 1.0;           // alread configured in ZoomToFit
            renderTask.BackgroundColor = Color.FromRgb(255, 255, 255);
            renderTask.ShowGrid = true;
            renderTask.GridStep = 25.0;
            // The 300 DPI here must match DpiX and DpiY below, because CalculatePixelCrop converts
            // millimetres to pixels with those stored values.
            renderTask.Dpi = 300;
            renderTask.ZoomToFit = true;            // enables zoom to fit (RenderScale value ignored)
            renderTask.SizeSource = ImageSizeSource.PageSizeInPixels;
            renderTask.EnableVigneting = false;     // does not work in this case

            // perform the rendering
            BitmapSource bitmap = renderTask.Render();

            // save as JPEG
            var imageData = new ImageCacheData
            {
                MimeType = "image/jpeg",
                PixelWidth = bitmap.PixelWidth,
                PixelHeight = bitmap.PixelHeight,
                DpiX = 300,
                DpiY = 300,
                FilePath = PathExtensions.Combine(m_tempRoot, FormatFileName('p', key, imageType))
            };

            // FileMode.Create overwrites the file of an earlier render with the same key and image
            // type.
            using (var stream = new FileStream(imageData.FilePath, FileMode.Create, FileAccess.ReadWrite))
            {
                var jpegEncoder = new JpegBitmapEncoder
                {
                    QualityLevel = 100,
                    Frames = 
                    {
                        BitmapFrame.Create(bitmap)
                    }
                };

                jpegEncoder.Save(stream);
            }

            return imageData;
        }


        /// <summary>
        /// Example: prefix 'p', index 1 and type Model give "p_&lt;uid&gt;_1_Model.bin". The .bin
        /// extension is used whatever the content is, and the MIME type is kept separately in
        /// ImageCacheData.
        /// </summary>
        private static string FormatFileName(char prefix, ImageCacheKey key, PrintImageType imageType)
        {
            return string.Format("{0}_{1}_{2}_{3}.bin", prefix, key.Uid, key.ImageIndex, imageType.ToString());
        }

        /// <summary>
        /// Margins are converted to pixels, and the rectangle keeps what is left. Example: a 2480
        /// px wide image at 300 DPI with X = 10 mm and Width = 5 mm gives X = round(118.11) = 118,
        /// a right margin of round(59.06) = 59, and a width of 2480 - 118 - 59 = 2303. Nothing is
        /// clamped, so the margins must stay smaller than the image.
        /// </summary>
        private static Int32Rect CalculatePixelCrop(Rect crop, ImageCacheData imageData)
        {
            Int32Rect result = new Int32Rect();

            // X and Y are the left and top margins. They are used directly as the crop origin.
            result.X = (int)Math.Round(crop.X * kInchFactor * imageData.DpiX);
            result.Y = (int)Math.Round(crop.Y * kInchFactor * imageData.DpiY);
            // Width and Height are the right and bottom margins. They are subtracted from what is
            // left after the origin.
            result.Width = imageData.PixelWidth - result.X - (int)Math.Round(crop.Width * kInchFactor * imageData.DpiX);
            result.Height = imageData.PixelHeight - result.Y - (int)Math.Round(crop.Height * kInchFactor * imageData.DpiY);

            return result;
        }

        /// <summary>
        /// Swaps each part with its opposite in both directions, so applying it twice returns the
        /// original part.
        /// </summary>
        private static CompositeModelPart GetOppositePartTo(CompositeModelPart part)
        {
            switch (part)
            {
                case CompositeModelPart.Model: return CompositeModelPart.ModelOpposite;
                case CompositeModelPart.DigiData: return CompositeModelPart.DigiDataOpposite;
                case CompositeModelPart.MillMesh: return CompositeModelPart.MillMeshOpposite;

                case CompositeModelPart.ModelOpposite: return CompositeModelPart.Model;
                case CompositeModelPart.DigiDataOpposite: return CompositeModelPart.DigiData;
                case CompositeModelPart.MillMeshOpposite: return CompositeModelPart.MillMesh;
            }

            // A part without a listed opposite maps to itself.
            return part;
        }
        #endregion

        // Mapping Info for CompositeModelPart within the entities on service level
        private struct MappingInfo
        {
            /// <summary>
            /// ModelPart is preferred for model renderings, and GeoPart is the fallback, searched
            /// in both the model and the geometry container.
            /// </summary>
            public CompositeModelPart ModelPart;
            public CompositeModelPart GeoPart;
            /// <summary>
            /// MillMeshPart pairs with the other two parts of the same side.
            /// </summary>
            public CompositeModelPart MillMeshPart;
        }

        /// <summary>
        /// Entry 0 holds the primary parts and entry 1 holds the opposite parts. LoadOrderModel
        /// indexes this array with the key's ImageIndex.
        /// </summary>
        private static readonly MappingInfo[] kPartMapping = new MappingInfo[]
        {
            new MappingInfo
            {
                ModelPart = CompositeModelPart.Model,
                GeoPart = CompositeModelPart.DigiData,
                MillMeshPart = CompositeModelPart.MillMesh
            },

            new MappingInfo
            {
                ModelPart = CompositeModelPart.ModelOpposite,
                GeoPart = CompositeModelPart.DigiDataOpposite,
                MillMeshPart = CompositeModelPart.MillMeshOpposite
            },
        };

        #region IDisposable Implementation
        /// <summary>
        /// Disposes the caches first and then deletes the temp folder with all its files. Deletion
        /// errors are swallowed, so Dispose does not throw because of locked files.
        /// </summary>
        public void Dispose()
        {
            // managed resources
            m_clientCache.Dispose();
            m_orderCache.Dispose();
            m_productionCache.Dispose();
            m_imageCache.Dispose();

            // delete cache folder
            if (!string.IsNullOrEmpty(m_tempRoot) && Directory.Exists(m_tempRoot))
            {
                // A recursive delete removes every photo and rendering written during the session.
                try
                {
                    Directory.Delete(m_tempRoot, true);
                }
                catch (Exception)
                {
                    // ignore errors
                }

                // Cleared only when the folder existed, so a later call skips the deletion.
                m_tempRoot = null;
            }
        }

        #endregion
    }
}
