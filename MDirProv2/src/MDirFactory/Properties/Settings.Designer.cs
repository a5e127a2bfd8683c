namespace MDirProv2.Properties {
    
    
    public class Settings : System.Configuration.ApplicationSettingsBase {
        
        private static Settings m_Value;
        
        private static object m_SyncObject = new object();
        
        public static Settings Value {
            get {
                if (m_Value == null) {
                    lock (m_SyncObject) {
                        if (m_Value == null) {
                            m_Value = new Settings();
                        }
                    }
                }
                return m_Value;
            }
        }
        
        public Settings () {
        }
    }
}
