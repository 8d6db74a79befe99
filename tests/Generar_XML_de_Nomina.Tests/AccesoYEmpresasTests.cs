/*
 * Checks that ClsMetodos keeps the access settings and paths across instances, and that it reads
 * the company catalogue from the FoxPro tables under Servidor.Carpeta. Tests that overwrite the
 * access settings restore the fixture's server address in a finally block, because every other
 * test in the Servidor collection reads the same configuration.
 */
using System.IO;
using Generar_XML_de_Nomina.Clases;
using Xunit;

namespace Generar_XML_de_Nomina.Tests
{
    // The access settings in config.ini and the FoxPro company catalogue.
    [Collection("Servidor")]
    public class AccesoYEmpresasTests
    {
        private readonly Servidor servidor;
        /// <summary>
        /// This is the folder of FoxPro tables that the access settings and the company lookups
        /// both point to.
        /// </summary>
        private static readonly string carpetaFoxPro = Path.Combine(Servidor.Carpeta, "Datos", "FoxPro");

        public AccesoYEmpresasTests(Servidor servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void INSERT_Acceso_y_Rutas_se_leen_de_vuelta_de_config_ini()
        {
            try
            {
                var metodos = new ClsMetodos();
                // These are the six access values in the order INSERT_Acceso takes them, ending
                // with the FoxPro folder. A false return counts as success.
                string[] acceso = { "127.0.0.1,1", "usuario", "clave", "NOMINA_X", "TIMBRADO_X", carpetaFoxPro };
                Assert.False(metodos.INSERT_Acceso(acceso));
                Assert.False(metodos.INSERT_Rutas(new[] { "/tmp/txt", "/tmp/temporal" }));

                // A fresh instance shows that the values were written out and were not just kept
                // in the first object's fields.
                var otra = new ClsMetodos();
                Assert.Equal(acceso, otra.SELECT_Acceso());
                Assert.Equal(new[] { "/tmp/txt", "/tmp/temporal" }, otra.SELECT_Rutas());
            }
            finally
            {
                // The server address was overwritten with port 1, so it must be put back even when
                // an assert fails.
                Servidor.EscribirConfig("127.0.0.1," + servidor.Puerto);
            }
        }

        [Fact]
        public void SELECT_Empresas_lee_las_tablas_FoxPro_de_la_carpeta_de_empresas()
        {
            try
            {
                var metodos = new ClsMetodos();
                // Points the access settings at the fixture's server and the FoxPro folder before
                // the catalogue is read.
                metodos.INSERT_Acceso(new[] { "127.0.0.1," + servidor.Puerto, "sa", "nomina", "NOMINA", "TIMBRADO", carpetaFoxPro });

                var empresas = metodos.SELECT_Empresas();
                Assert.False(metodos.estatusError, metodos.mensajeError);
                Assert.Equal(2, empresas.Rows.Count);
                Assert.Equal("Escuela Kemper Urgate", empresas.Rows[0]["Empresa"]);
                Assert.Equal("EKU9003173C9", empresas.Rows[0]["Rfc"]);
                Assert.Equal("Servicios Zacatecas SA de CV", empresas.Rows[1]["Empresa"]);

                var informacion = metodos.SELECT_InformacionEmpresa(carpetaFoxPro);
                Assert.Equal(new object[] { "Escuela Kemper Urgate", "EKU9003173C9" }, informacion.Rows[0].ItemArray);
                Assert.Equal("ESCUELA KEMPER URGATE SA DE CV", metodos.SELECT_NombreLargoEmpresa(carpetaFoxPro));
            }
            finally
            {
                Servidor.EscribirConfig("127.0.0.1," + servidor.Puerto);
            }
        }

        [Fact]
        public void SELECT_InformacionEmpresa_de_una_carpeta_que_no_existe_da_su_error()
        {
            var metodos = new ClsMetodos();
            // Only the folder argument changes here, so no config restore is needed. The failure
            // must surface through estatusError, with a message that names the folder.
            metodos.SELECT_InformacionEmpresa(Path.Combine(carpetaFoxPro, "no_existe"));
            Assert.True(metodos.estatusError);
            Assert.Contains("no_existe", metodos.mensajeError);
        }
    }
}
