using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace fusion_wrapper 
{
    /// <summary>
    /// These calls set process-wide logging options in the native library.
    /// </summary>
    public class utils
    {
        /// <summary>
        /// Sets a path for a optional Fusion log file.
        /// </summary>
        /// <param name="path"> The file to store the log. </param>
        public static void set_log_file_path(String path)
        {
            // The path is copied into an unmanaged, null-terminated ANSI buffer. Characters
            // outside the system ANSI code page are not kept as written. The buffer must be freed
            // with FreeHGlobal only after the native call returns.
            IntPtr my_str = Marshal.StringToHGlobalAnsi(path);
            unsafe
            {
                // The native function reads the path during this call, so the buffer freed on the
                // next line must not be freed any earlier.
                Module1.fusion_set_log_file_path((sbyte*)my_str.ToPointer());
            }
            Marshal.FreeHGlobal(my_str);
        }
        /// <summary>
        /// Sets a minimum severity level for the log file output.
        /// </summary>
        /// <param name="severity"> Set to the lowest severity which you wish to be logged. </param>
        public static void set_min_log_severity(log_severity severity)
        {
            // The enum is passed as its integer value, so the log_severity values must match the
            // native severity levels.
            Module1.fusion_set_min_log_severity((int)severity);
        }
    }

    /// <summary>
    /// Wraps an fusion_texture_image object. Does not store the image in memory. Use export_jpeg to jpeg and read that for analysis.
    /// </summary>
    public class scan_texture : IDisposable
    {
        /// <summary>
        /// An internal pointer to the unmanaged object.
        /// </summary>
        internal unsafe fusion_texture_image* image_data;

        /// <summary>
        /// This decides which OBJ export function export_obj calls when the texture is passed to
        /// it.
        /// </summary>
        internal bool has_texture_mapping_;
        /// <summary>
        /// Gets data ready for export.
        /// </summary>
        /// <param name="data">The pointer to data to encapsulate.</param>
        /// <param name="has_texture_mapping">Whether or not the texture has texture coordinates. Affects OBJ output.</param>
        internal unsafe scan_texture(fusion_texture_image* data, [MarshalAs(UnmanagedType.U1)]bool has_texture_mapping)
        {
            this.image_data = data;
            has_texture_mapping_ = has_texture_mapping;
        }
        internal unsafe scan_texture(fusion_texture_image* data)
        {
            this.image_data = data;
            // Without mapping information the texture is treated as having no texture coordinates.
            has_texture_mapping_ = false;
        }
        /// <summary>
        /// Deletes texture image.
        /// </summary>
        ~scan_texture() {
            unsafe
            {
                // This runs on the finalizer thread only when Dispose was not called, and it
                // deletes the native image there.
                Module1.fusion_delete_texture_image(image_data);
            }
        }
        /// <summary>
        /// Export the texture as a jpeg image.
        /// </summary>
        /// <param name="path">The full path to the output location.</param>
        public unsafe void export_jpeg(String path)
        {
            int retvalue;
            IntPtr my_str = Marshal.StringToHGlobalAnsi(path);
            unsafe
            {
                // Zero means success. Any other value is taken as a fusion_error code and thrown
                // after the buffer is freed.
                retvalue = Module1.fusion_export_jpeg((sbyte*)my_str.ToPointer(), image_data);
            }
            // The buffer is freed before the result is checked, so a failed export still releases
            // the path string.
            Marshal.FreeHGlobal(my_str);
            if (retvalue != 0)
            {
                throw new fusion_exception((fusion_error)retvalue);
            }

        }

        /// <summary>
        /// Deletes the texture image.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // The disposing flag is ignored, so the native image is deleted the same way on both
            // paths.
            Module1.fusion_delete_texture_image(image_data);
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization stops the finalizer from deleting the same native pointer a
            // second time after Dispose has run.
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// Wraps a fusion_renderer object.
    /// </summary>
    public class renderer : IDisposable
    {
        /// <summary>
        /// An internal pointer to the unmanaged object.
        /// </summary>
        internal unsafe fusion_renderer* renderer_data;

        /// <summary>
        /// Deletes renderer.
        /// </summary>
        ~renderer()
        {
            unsafe
            {
                // The renderer is deleted here only if Dispose was not called first, because
                // Dispose suppresses this finalizer.
                Module1.fusion_delete_renderer(renderer_data);
            }
        }

        /// <summary>
        /// Deletes the renderer.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // The disposing flag is ignored, so the renderer is deleted the same way on both
            // paths.
            Module1.fusion_delete_renderer(renderer_data);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Wraps an fusion_measure_result object.
    /// </summary>
    public class measure_slice : IDisposable
    {
        /// <summary>
        /// An internal pointer to the unmanaged object.
        /// </summary>
        private unsafe fusion_measure_result* data;

        /// <summary>
        /// Indicates if the measure results are relative to a single path.
        /// </summary>
        private bool one_path_;

        /// <summary>
        /// Initializes a new slice instance.
        /// </summary>
        /// <param name="data">The pointer to encapsulate.</param>
        /// <param name="one_path">True if encapsulated a measurement to a relative path, otherwise false.</param>
        internal unsafe measure_slice(fusion_measure_result* data, [MarshalAs(UnmanagedType.U1)]bool one_path)
        {
            this.data = data;
            // This flag is stored as given and only reported back through has_one_path.
            this.one_path_ = one_path;
        }

        /// <summary>
        /// Deletes the measure_result.
        /// </summary>
        ~measure_slice()
        {
            unsafe
            {
                // This deletes the measure result when the slice is collected without being
                // disposed.
                Module1.fusion_delete_measure_result(data);
            }
        }
        /// <summary>
        /// Checks if the measure results are relative to a single path.
        /// </summary>
        /// <returns>True if we have results relative to a path, otherwise false.</returns>
        public Boolean has_one_path() { return this.one_path_; }

        /// <summary>
        /// Deletes the measure_result.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // The disposing flag is ignored, so the measure result is deleted the same way on both
            // paths.
            Module1.fusion_delete_measure_result(data);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// Wraps an mesh_data pointer, embedding in a managed instance. Use when you expect to encapsulate some mesh_data returned by other function calls and receive a managed 
    /// object.
    /// </summary>
    public class scan_mesh : IDisposable
    {
        /// <summary>
        /// An internal pointer to the unmanaged object.
        /// </summary>
        internal unsafe fusion_mesh* mesh_data;
        /// <summary>
        /// Gets data ready for export.
        /// </summary>
        /// <param name="data">The pointer to data to encapsulate.</param>
        internal unsafe scan_mesh(fusion_mesh* data)
        {
            this.mesh_data = data;
        }
        /// <summary>
        /// Deletes the mesh.
        /// </summary>
        ~scan_mesh()
        {
            unsafe
            {
                // This deletes the mesh when it is collected without being disposed.
                Module1.fusion_delete_mesh(mesh_data);
            }
        }
        /// <summary>
        /// Exports the mesh as an STL file.
        /// </summary>
        /// <param name="path">The full path to the output location.</param>
        public unsafe void export_stl(String path)
        {
            int retvalue;
            IntPtr my_str = Marshal.StringToHGlobalAnsi(path);
            unsafe
            {
                retvalue = Module1.fusion_export_stl((sbyte*)my_str.ToPointer(), mesh_data);
            }
            Marshal.FreeHGlobal(my_str);
            if (retvalue != 0)
            {
                throw new fusion_exception((fusion_error)retvalue);
            }

        }
        /// <summary>
        /// Exports the mesh as an OBJ file.
        /// </summary>
        /// <param name="path">The full path to the output location.</param>
        /// <param name="texture">An optional texture to export with the mesh.</param>
        public unsafe void export_obj(String path, scan_texture texture)
        {
            int retvalue;
            IntPtr my_str = Marshal.StringToHGlobalAnsi(path);

            // One pointer serves all three export branches below and stays valid until the buffer
            // is freed after them.
            sbyte* data_ptr = (sbyte*)my_str.ToPointer();
            // A null texture exports the mesh alone as a plain OBJ.
            if (texture != null)
            {
                // The flag set at construction chooses between the mapped and unmapped texture
                // exports. Textures made with the one-argument constructor always take the
                // unmapped path.
                if (texture.has_texture_mapping_)
                {
                    retvalue = Module1.fusion_export_obj_with_texture_mapping(data_ptr, mesh_data, texture.image_data);
                }
                else
                {
                    retvalue = Module1.fusion_export_obj_with_texture(data_ptr, mesh_data, texture.image_data);
                }
            }
            else
            {
                retvalue = Module1.fusion_export_obj(data_ptr, mesh_data);
            }
            Marshal.FreeHGlobal(my_str);
            if (retvalue != 0)
            {
                throw new fusion_exception((fusion_error)retvalue);
            }
        }
        /// <summary>
        /// Get the flags of a points_from mesh_data instance.
        /// </summary>
        public unsafe points_flags get_flags()
        {
            // The native integer is cast straight to points_flags, so any bit the enum does not
            // name is kept as an unnamed value.
            return (points_flags)Module1.fusion_get_mesh_points_flags(this.mesh_data);
        }

        /// <summary>
        /// Deletes the mesh.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // The disposing flag is ignored, so the mesh is deleted the same way on both paths.
            Module1.fusion_delete_mesh(mesh_data);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// Manage the mesh options.
    /// </summary>
    public class mesh_options
    {
        /// <summary>
        /// Mesh extension setting, off by default.
        /// </summary>
        public mesh_extension mesh_extension_;

        /// <summary>
        /// Hole size, default value is 30.
        /// </summary>
        public int hole_size_; 

        /// <summary>
        /// Constructor sets default values.
        /// </summary>
        public mesh_options()
        {
            mesh_extension_ = mesh_extension.FUSION_MESH_EXTENSION_OFF;
            // A hole size of 30 is passed to the native library as is. Its unit is decided there.
            hole_size_ = 30;
        }
    }
    /// <summary>
    /// Wraps an fusion_points object embedding in a managed instance. Use when you expect to to convert a points object to an instance of scan_points.
    /// </summary>
    public class scan_points : IDisposable
    {
        /// <summary>
        /// An internal pointer to the unmanaged object.
        /// </summary>
        private unsafe fusion_points* points_data;

        /// <summary>
        /// Gets data ready for export.
        /// </summary>
        /// <param name="data">The pointer to data to encapsulate.</param>
        internal unsafe scan_points(fusion_points* data)
        {
            this.points_data = data;
        }
        /// <summary>
        /// Deletes points_data.
        /// </summary>
        ~scan_points()
        {
            unsafe
            {
                // This deletes the points when they are collected without being disposed.
                Module1.fusion_delete_points(points_data);
            }
        }
        /// <summary>
        /// Get the flags of the points instance.
        /// </summary>
        public unsafe points_flags get_flags()
        {
            // The native integer is cast straight to points_flags without validation.
            return (points_flags)Module1.fusion_get_points_flags(this.points_data);
        }

        /// <summary>
        /// Deletes points_data.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            Module1.fusion_delete_points(points_data);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Manage the texture image options.
    /// </summary>
    public class texture_image_options
    {
        /// <summary>
        /// Brightness value to go through to Fusion, default value is 150.
        /// </summary>
        public int brightness_;

        /// <summary>
        /// Set to enabled or disabled.
        /// </summary>
        public perspective_correction perspective_correction_;

        /// <summary>
        /// Set to enabled or disabled.
        /// </summary>
        public white_balance white_balance_;

        /// <summary>
        /// Set to enabled or disabled.
        /// </summary>
        public wait_for_completion wait_for_completion_;

        /// <summary>
        /// The source of the texture.
        /// </summary>
        public texture_source texture_source_;

        /// <summary>
        /// Constructor sets default values.
        /// </summary>
        public texture_image_options()
        {
            // Brightness defaults to 150 and is passed straight through to the native library.
            brightness_ = 150;
            perspective_correction_ = perspective_correction.FUSION_PERSPECTIVE_CORRECTION_OFF;
            white_balance_ = white_balance.FUSION_WHITE_BALANCE_OFF;
            // By default the texture call waits until the texture is complete.
            wait_for_completion_ = wait_for_completion.FUSION_WAIT_FOR_COMPLETION_ON;
            texture_source_ = texture_source.FUSION_TEXTURE_SOURCE_DEFAULT;
        }
    }
    /// <summary>
    /// Manage the filter options.
    /// </summary>
    public class filter_options
    {
        /// <summary>
        /// The minimum distance from the moving principal point before the pose is registered. Default is 0.5mm. 
        /// As the distance increases, a sparser point cloud will be returned. As the distance decreases, a more dense point cloud will be returned.
        /// </summary>
        public float subsampling_distance_;

        /// <summary>
        /// The radius of the circular window used to smooth the input point cloud.  Default is 5mm.
        /// As the window radius increases the output will be smooth but features may be removed. 
        /// As the window radius decreases the output will have more features retained but may be not be smooth.
        /// </summary>
        public float smoothing_radius_;

        /// <summary>
        /// White balance settings.
        /// </summary>
        public white_balance white_balance_;

        /// <summary>
        /// Provide hole infilling.
        /// </summary>
        public hole_infill hole_infill_;

        /// <summary>
        /// Delete small segments left over during filtering.
        /// </summary>
        public segment_filter segment_filter_;

        /// <summary>
        /// The spacing between points when interpolating across the small segments during segment_filtering. 
        /// Default value is 2mm. As the distance increases, sparser points will be in the interpolated segment. 
        /// As the distance decreases, more dense points will be in the interpolated segment.
        /// </summary>
        public float segment_filter_distance_;

        /// <summary>
        /// Constructor sets default values.
        /// </summary>
        public filter_options()
        {
            // A pose is registered only after the principal point has moved at least 0.5 mm.
            // Raising this to 1.0 mm gives a sparser cloud.
            subsampling_distance_ = 0.5f;
            // Points inside a 5 mm radius window are smoothed together. A larger radius smooths
            // more but can remove features.
            smoothing_radius_ = 5.0f;
            white_balance_ = white_balance.FUSION_WHITE_BALANCE_OFF;
            hole_infill_ = hole_infill.FUSION_HOLE_INFILL_ON;
            segment_filter_ = segment_filter.FUSION_SEGMENT_FILTER_OFF;
            // This spacing applies only when the segment filter is on, which it is not by default.
            segment_filter_distance_ = 2.0f;
        }
    }


    /// <summary>
    /// Wraps scan_data, giving the user ability to obtain their results from the scan from the provided device.
    /// </summary>
    public class scan_data : IDisposable
    {
        private unsafe fusion_scan_data* data;
        /// <summary>
        /// When false, the pointer belongs to someone else and is never deleted here, so the owner
        /// must outlive this wrapper.
        /// </summary>
        private bool own_ptr;

        /// <summary>
        /// Initializes a scan_data instance with some data point and says if it was allocated by a Fusion function.
        /// </summary>
        /// <param name="data">A pointer to some scan_data</param>
        /// <param name="owning">True if allocated by a Fusion function, otherwise false.</param>
        internal unsafe scan_data(fusion_scan_data* data, [MarshalAs(UnmanagedType.U1)]bool owning)
        {
            this.data = data;
            own_ptr = owning;
        }

        /// <summary>
        /// Destructor will call Dispose.
        /// </summary>
        ~scan_data()
        {
            // The finalizer passes false, but this has no effect on cleanup because both branches
            // of Dispose delete the same way.
            this.Dispose(false);
        }

        /// <summary>
        /// Disposes of the unmanaged resources if owned.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {

            // Both branches behave the same: the native scan data is deleted only when this
            // wrapper owns it, whether called from Dispose or the finalizer.
            if(disposing)
            {
                unsafe
                {
                    if(own_ptr)
                    {
                        Module1.fusion_delete_scan_data(this.data);
                    }
                }
            }
            else 
            {
                unsafe
                {
                    if(own_ptr)
                    {
                        Module1.fusion_delete_scan_data(this.data);
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// These are the scan settings, with defaults set by the constructor.
    /// </summary>
    public class scan_options
    {
        public scan_type scan_type_;
        public sensitivity sensitivity_;
        public flat_texture flat_texture_;
        public surface_texture surface_texture_;
        public int delay;
        public laser_extraction laser_extraction_;
        public hardware_status_check hardware_status_check_;
        public wait_for_completion wait_for_completion_;
        public scan_options()
        {
            // The defaults are a fast foot scan with strict laser extraction, a hardware status
            // check, and waiting for completion.
            scan_type_ = scan_type.FUSION_SCAN_TYPE_FOOT_FAST;
            sensitivity_ = sensitivity.FUSION_SENSITIVITY_NORMAL ;
            flat_texture_ = flat_texture.FUSION_FLAT_TEXTURE_OFF;
            surface_texture_ = surface_texture.FUSION_SURFACE_TEXTURE_OFF;
            // With a delay of 0, no delay is requested by default.
            delay = 0;
            laser_extraction_ = laser_extraction.FUSION_LASER_EXTRACTION_STRICT;
            hardware_status_check_ = hardware_status_check.FUSION_HARDWARE_STATUS_CHECK_ON;
            wait_for_completion_ = wait_for_completion.FUSION_WAIT_FOR_COMPLETION_ON;
        }
    }

    /// <summary>
    /// This wraps a native device pointer and deletes it on Dispose or finalization.
    /// </summary>
    public class device : IDisposable
    {
        /// <summary>
        /// An internal pointer to the unmanaged object.
        /// </summary>
        private unsafe fusion_device* data;
        private GCHandle button_press_h;
        private GCHandle button_scan_h;

        /// <summary>
        /// Wraps the given device pointer.
        /// </summary>
        /// <param name="data">The pointer to data to encapsulate.</param>
        internal unsafe device(fusion_device* data)
        {
            this.data = data;
        }

        /// <summary>
        /// Destructor deletes the device struct handled
        /// </summary>
        ~device()
        {
            unsafe
            {
                // This deletes the device when it is collected without being disposed.
                Module1.fusion_delete_device(data);
            }
        }

        /// <summary>
        /// Queries the device for info.
        /// </summary>
        public unsafe device_info get_info()
         {
             // Each call wraps a pointer returned by the native library in a new device_info. That
             // wrapper deletes the pointer on Dispose or finalization, so it should be disposed
             // when no longer needed.
             return new device_info(Module1.fusion_get_device_info(data));
         }
        /// <summary>
        /// Disconnects the device.
        /// </summary>
        public unsafe void disconnect()
        {
            Module1.fusion_disconnect(this.data);
        }


        /// <summary>
        /// States if a device is connected.
        /// </summary>
        public unsafe bool is_connected()
        {
            // Any nonzero native result counts as connected.
            byte retvalue = (byte)(Module1.fusion_is_connected(data) == 0 ? 0 : 1);
            return (retvalue != 0);
        }
        public unsafe void update_firmware()
        {
            // A nonzero result is reported as a fusion_exception carrying the native error code.
            int retvalue = Module1.fusion_update_firmware(this.data);
            if (retvalue != 0)
            {
                throw new fusion_exception((fusion_error)retvalue);
            }
        }

        public unsafe void set_aiming_laser([MarshalAs(UnmanagedType.U1)]bool enable)
        {
            unsafe
            {
                // The bool is mapped to the native aiming laser state value before the call, so
                // the enum values must match what the native library expects.
                int en = (int)(!enable ? fusion_aiming_laser_state.FUSION_AIMING_LASER_STATE_DISABLED : fusion_aiming_laser_state.FUSION_AIMING_LASER_STATE_ENABLED);
                int retvalue = Module1.fusion_set_aiming_laser(data, en);
                if (retvalue != 0)
                {
                    throw new fusion_exception((fusion_error)retvalue);
                }
            }

        }
        public unsafe int check_texture_mapping_available(surface_texture texture)
        {

            {
                // The raw native result is returned unchanged and never turned into an exception.
                // Callers must read its meaning themselves.
                return Module1.fusion_check_texture_mapping_available(this.data, (int)texture);
            }
        }

        /// <summary>
        /// Deletes the device.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // The disposing flag is ignored, so the device is deleted the same way on both paths.
            Module1.fusion_delete_device(data);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// This wraps native device details. Every getter reads from the wrapped pointer, so none may
    /// be called after Dispose.
    /// </summary>
    public class device_info : IDisposable
    {
        /// <summary>
        /// An internal pointer to the unmanaged object.
        /// </summary>
        private unsafe fusion_device_info* data;

        /// <summary>
        /// Destructor deletes the device_info struct handled
        /// </summary>
        ~device_info()
        {
            unsafe
            {
                Module1.fusion_delete_device_info(this.data);
            }
        }
        
        public unsafe device_type get_device_type()
        {
            return (device_type) Module1.fusion_get_device_type(this.data);
        }
        public unsafe device_model get_device_model()
        {
            return (device_model)Module1.fusion_get_device_model(this.data);
        }
        public unsafe String get_device_model_name()
        {
            // The model name is looked up from the numeric model id, not read from the info
            // struct. new String(sbyte*) copies the native text using the system default ANSI code
            // page.
            return new String((Module1.fusion_get_device_model_name((fusion_device_model)Module1.fusion_get_device_model(this.data))));
        }
        public unsafe String get_serial()
        {
            // The native text is copied into a managed string, so the result does not depend on
            // the native buffer after this call.
            return new String(Module1.fusion_get_serial_number(this.data));
        }
        public unsafe int get_firmware_version_major()
        {
            return Module1.fusion_get_firmware_version_major(this.data);
        }
        public unsafe int get_firmware_version_minor()
        {
            return Module1.fusion_get_firmware_version_minor(this.data);
        }
        public unsafe String get_device_path()
        {
            return new String(Module1.fusion_get_device_path(this.data));
        }

        /// <summary>
        /// Deletes the device_info struct handled.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // The disposing flag is ignored, so the info struct is deleted the same way on both
            // paths.
            Module1.fusion_delete_device_info(this.data);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Wraps and manages the fusion_device_manager struct.
    /// </summary>
    public class device_manager : IDisposable
    {
        /// <summary>
        /// An internal pointer to the unmanaged object.
        /// </summary>
        private unsafe fusion_device_manager* manager;
        private GCHandle arrival_h;
        private GCHandle removal_h;

        /// <summary>
        /// On garbage collection device_manager releases its unmanaged resources.
        /// </summary>
        ~device_manager()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Disposes unmanaged resources.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            // Both branches do the same work, so the manager and handles are released whether this
            // runs from Dispose or from the finalizer.
            if(disposing)
            {
                  unsafe
                  {
                        // The native manager is deleted before the handles are freed, so whatever
                        // the handles keep alive stays reachable for as long as the native manager
                        // exists.
                        Module1.fusion_delete_device_manager(manager);
                        // Freeing a GCHandle that was never allocated throws
                        // InvalidOperationException, so each handle is freed only when IsAllocated
                        // is true.
                        if (arrival_h.IsAllocated)
                        {
                            arrival_h.Free();
                        }
                        if (removal_h.IsAllocated)
                        {
                            removal_h.Free();
                        }
                   }
            }
            else 
            {
                unsafe
                {
                    Module1.fusion_delete_device_manager(manager);
                    if (arrival_h.IsAllocated)
                    {
                        arrival_h.Free();
                    }
                    if (removal_h.IsAllocated)
                    {
                        removal_h.Free();
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
