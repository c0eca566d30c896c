namespace IxneVex.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan = new global::System.Resources.ResourceManager("IxneVex.Properties.Resources", typeof(Resources).Assembly);
        
        /// <summary>
        /// The zip of ServerMBUpdater.exe and InstDrv.exe.
        /// </summary>
        internal static byte[] ServerMBUpdater {
            get {
                return ((byte[])(resourceMan.GetObject("ServerMBUpdater")));
            }
        }
        
        /// <summary>
        /// ChangeLogo.exe.
        /// </summary>
        internal static byte[] ChangeLogo {
            get {
                return ((byte[])(resourceMan.GetObject("ChangeLogo")));
            }
        }
    }
}
