namespace QuickBuild.Prototyping.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("QuickBuild.Prototyping.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Acquire.
        /// </summary>
        public static string AcquireButtonText {
            get {
                return ResourceManager.GetString("AcquireButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Camera.
        /// </summary>
        public static string AddCameraWindowTitle {
            get {
                return ResourceManager.GetString("AddCameraWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A camera with this name already exists..
        /// </summary>
        public static string CameraNameValidationError {
            get {
                return ResourceManager.GetString("CameraNameValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cameras.
        /// </summary>
        public static string CamerasExplorerNodeName {
            get {
                return ResourceManager.GetString("CamerasExplorerNodeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Communications.
        /// </summary>
        public static string CommunicationsRootNodeDisplayName {
            get {
                return ResourceManager.GetString("CommunicationsRootNodeDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Digital I/O.
        /// </summary>
        public static string DioDeviceNodeDisplayName {
            get {
                return ResourceManager.GetString("DioDeviceNodeDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The digital I/O of the communication card is not available..
        /// </summary>
        public static string DioDeviceNodeErrorMessage {
            get {
                return ResourceManager.GetString("DioDeviceNodeErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The communication card is in use by another program..
        /// </summary>
        public static string DioDeviceNodeHardwareInUseErrorMessage {
            get {
                return ResourceManager.GetString("DioDeviceNodeHardwareInUseErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The firmware of the communication card is not compatible with this program..
        /// </summary>
        public static string DioDeviceNodeIncompatibleFirmwareErrorMessage {
            get {
                return ResourceManager.GetString("DioDeviceNodeIncompatibleFirmwareErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device.
        /// </summary>
        public static string DioStatusDeviceLabel {
            get {
                return ResourceManager.GetString("DioStatusDeviceLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Firmware.
        /// </summary>
        public static string DioStatusFirmwareLabel {
            get {
                return ResourceManager.GetString("DioStatusFirmwareLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inputs.
        /// </summary>
        public static string DioStatusInputsHeader {
            get {
                return ResourceManager.GetString("DioStatusInputsHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outputs.
        /// </summary>
        public static string DioStatusOutputsHeader {
            get {
                return ResourceManager.GetString("DioStatusOutputsHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serial number.
        /// </summary>
        public static string DioStatusSerialNumberLabel {
            get {
                return ResourceManager.GetString("DioStatusSerialNumberLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input {0}.
        /// </summary>
        public static string DioStatusWindowInputName {
            get {
                return ResourceManager.GetString("DioStatusWindowInputName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        public static string DioStatusWindowOkButtonText {
            get {
                return ResourceManager.GetString("DioStatusWindowOkButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Output {0}.
        /// </summary>
        public static string DioStatusWindowOutputName {
            get {
                return ResourceManager.GetString("DioStatusWindowOutputName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Digital I/O Status.
        /// </summary>
        public static string DioStatusWindowTitle {
            get {
                return ResourceManager.GetString("DioStatusWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export Tool Block.
        /// </summary>
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filmstrip of.
        /// </summary>
        public static string FilmstripInputLabel {
            get {
                return ResourceManager.GetString("FilmstripInputLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Record into.
        /// </summary>
        public static string FilmstripSourceLabel {
            get {
                return ResourceManager.GetString("FilmstripSourceLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An image database with this name already exists..
        /// </summary>
        public static string ImageDatabaseNameValidationError {
            get {
                return ResourceManager.GetString("ImageDatabaseNameValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The path is not an image folder, an image file or an image database..
        /// </summary>
        public static string ImageDbFactoryInvalidPathMessage {
            get {
                return ResourceManager.GetString("ImageDbFactoryInvalidPathMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image Databases.
        /// </summary>
        public static string Image_Databases {
            get {
                return ResourceManager.GetString("Image_Databases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import Tool Block.
        /// </summary>
        public static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import as Child....
        /// </summary>
        public static string ImportAsChild {
            get {
                return ResourceManager.GetString("ImportAsChild", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing image source: {0}.
        /// </summary>
        public static string MissingImageSourceDescription {
            get {
                return ResourceManager.GetString("MissingImageSourceDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New.
        /// </summary>
        public static string NewCameraFilmstripSourceText {
            get {
                return ResourceManager.GetString("NewCameraFilmstripSourceText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No usable camera was found..
        /// </summary>
        public static string NoUsableFrameGrabberMessage {
            get {
                return ResourceManager.GetString("NoUsableFrameGrabberMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Properties....
        /// </summary>
        public static string ObjectEditorButtonText {
            get {
                return ResourceManager.GetString("ObjectEditorButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open an image folder, an image file or an image database.
        /// </summary>
        public static string OpenImageDatabaseDescription {
            get {
                return ResourceManager.GetString("OpenImageDatabaseDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open a tool block from a file.
        /// </summary>
        public static string OpenToolBlockDescription {
            get {
                return ResourceManager.GetString("OpenToolBlockDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locate Source....
        /// </summary>
        public static string ReconfigureMenuItemText {
            get {
                return ResourceManager.GetString("ReconfigureMenuItemText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove Tool Block.
        /// </summary>
        public static string RemoveToolBlockCaption {
            get {
                return ResourceManager.GetString("RemoveToolBlockCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove the tool block from the workspace?.
        /// </summary>
        public static string RemoveToolBlockMessage {
            get {
                return ResourceManager.GetString("RemoveToolBlockMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Run.
        /// </summary>
        public static string RerunButtonText {
            get {
                return ResourceManager.GetString("RerunButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Run Continuously.
        /// </summary>
        public static string RunContinuousDisplayText {
            get {
                return ResourceManager.GetString("RunContinuousDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Run Once.
        /// </summary>
        public static string RunOnceDisplayText {
            get {
                return ResourceManager.GetString("RunOnceDisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export....
        /// </summary>
        public static string SaveToolChainMenuItemText {
            get {
                return ResourceManager.GetString("SaveToolChainMenuItemText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit Script....
        /// </summary>
        public static string ScriptButtonText {
            get {
                return ResourceManager.GetString("ScriptButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing security....
        /// </summary>
        public static string SecurityLoadingWaitingMessage {
            get {
                return ResourceManager.GetString("SecurityLoadingWaitingMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File....
        /// </summary>
        public static string SelectFileButtonText {
            get {
                return ResourceManager.GetString("SelectFileButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folder....
        /// </summary>
        public static string SelectFolderButtonText {
            get {
                return ResourceManager.GetString("SelectFolderButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Image Database.
        /// </summary>
        public static string SelectImageDatabaseWindowTitle {
            get {
                return ResourceManager.GetString("SelectImageDatabaseWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool Block Error.
        /// </summary>
        public static string ToolBlockDocumentErrorCaption {
            get {
                return ResourceManager.GetString("ToolBlockDocumentErrorCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The tool block failed: {0}.
        /// </summary>
        public static string ToolBlockDocumentRunError {
            get {
                return ResourceManager.GetString("ToolBlockDocumentRunError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool Block.
        /// </summary>
        public static string ToolBlockType {
            get {
                return ResourceManager.GetString("ToolBlockType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The tool block could not be opened: {0}.
        /// </summary>
        public static string ToolChainCommandOpenError {
            get {
                return ResourceManager.GetString("ToolChainCommandOpenError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A tool chain with this name already exists..
        /// </summary>
        public static string ToolChainNameValidationError {
            get {
                return ResourceManager.GetString("ToolChainNameValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The tool chain type is not supported..
        /// </summary>
        public static string ToolChainServiceAddInvalidTypeMessage {
            get {
                return ResourceManager.GetString("ToolChainServiceAddInvalidTypeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool chains of this type cannot be loaded..
        /// </summary>
        public static string ToolChainServiceLoadErrorMessage {
            get {
                return ResourceManager.GetString("ToolChainServiceLoadErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool Chains.
        /// </summary>
        public static string ToolChainsTitle {
            get {
                return ResourceManager.GetString("ToolChainsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A tool with this name already exists in the tool block..
        /// </summary>
        public static string ToolNameValidationError {
            get {
                return ResourceManager.GetString("ToolNameValidationError", resourceCulture);
            }
        }
    }
}
