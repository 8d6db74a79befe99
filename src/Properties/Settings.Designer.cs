namespace Generar_XML_de_Nomina.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("No se pudo establecer la conexión a la base de datos. Revise la configuración de acceso.")]
        public string msgErrorGenerico
        {
            get { return ((string)(this["msgErrorGenerico"])); }
        }
    }
}
