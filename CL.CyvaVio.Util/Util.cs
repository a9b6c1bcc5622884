/*
 * Helpers for an updater that work on install paths and update files. They find the install folder
 * from an INI file in the system folder, or fall back to a temp folder. They list local
 * executables with normalized versions and compare version strings. They fetch a session token
 * over HTTPS, unzip, copy and delete files, stop and start programs, write a Startup shortcut, and
 * resize or fade UI. RutaInstalacionHR and RutaInstalacionHRActualizaciones are shared static
 * state, and they must be filled before any code builds paths from them. Most methods catch every
 * exception and report failure as false, null or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using IWshRuntimeLibrary;
using Label = System.Windows.Forms.Label;
using Microsoft.VisualBasic.FileIO;
using Microsoft.VisualBasic;
using File = System.IO.File;
using CL.CyvaVio.Entity;

namespace CL.CyvaVio.Util
{
    public static partial class Util
    {
        /// <summary>
        /// This Win32 INI reader copies at most nSize characters and returns how many it copied.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string lpApplicationName,
            string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

        // Nombre de las carpetas descargas //HRACT/UPDATE
        public const string ProductosDisponiblesPrimeraCarga = "ProductosDisponiblesPrimeraCarga";

        public const string BaseDatosHRACTUALIZACIONES = "HRACTUALIZACIONES";

        public const string BaseDatosGLPAR = "GLPAR";

        public const string CarpetaBaseDatos = "HRACTUALIZACIONES\\BD\\";

        public const string CarpetaDescargaArchivoVersiones = "HRACTUALIZACIONES\\DOCS\\";

        public const string CarpetaDescargaHRActualizacionesAPP = "HRACTUALIZACIONES\\UPDATES\\HRACTUALIZACIONESAPP\\" ;

        public const string UrlArchivoCsv = "https://actualizaciones.example/versiones.csv";

        public static string RutaInstalacionHR = "";

        public static string RutaInstalacionHRActualizaciones = "";

        public enum WorkerEstado
        {
            NoAccion = 0,
            Comprobando = 1,
            Descargando = 2,
            Descargado = 3,
            Error = 4,

            Instalando = 5,
            Instalado = 6
        }

        /// <summary>
        /// GetToken posts these two values to UrlToken as the JSON fields emlUsr and uidUsr.
        /// </summary>
        public const string UrlToken = "https://actualizaciones.example/api/acceso";
        public const string EmlUsuarioToken = "usuario@actualizaciones.example";
        public const string PwdUsuarioToken = "PASSWORD_PLACEHOLDER";

        public enum TipoPlusEnterprise
        {
            Plus = 80,
            Enterprise = 69
        }

        /// <summary>
        /// Holds the last GetToken result stored by ObtenerToken, and stays null when every attempt
        /// failed.
        /// </summary>
        public static string token = null;

        /// <summary>
        /// Returns the install folder, ending with a backslash. With Vblnprd.ini present, it reads
        /// Key/Key1, appends a backslash, then adds HR\ unless the text already contains HR. For
        /// example, C:\App becomes C:\App\HR\, while C:\App\HR becomes C:\App\HR\. Without the INI,
        /// it uses HRACTUALIZACIONESTemp under the temp folder and creates it when absent.
        /// </summary>
        public static string TraeRutaInstalacion()
        {
            var rutaHR = string.Empty;

            var sysDir = Environment.GetFolderPath(Environment.SpecialFolder.System);
            var vblnprdIni = sysDir + "\\Vblnprd.ini";
            if (File.Exists(vblnprdIni))
            {
                var vblnprdPath = Path.GetFullPath(vblnprdIni);
                var rutaSql = GetString("Key", "Key1", "", vblnprdPath) + "\\";
                if (rutaSql.Contains("HR"))
                {
                    rutaHR = rutaSql;
                }
                else
                {
                    rutaHR = rutaSql + "HR\\";
                }
            }
            else if (!System.IO.Directory.Exists(Path.GetTempPath() + "HRACTUALIZACIONESTemp"))
            {
                rutaHR = Path.GetTempPath() + "HRACTUALIZACIONESTemp\\";
                System.IO.Directory.CreateDirectory(rutaHR);
            }
            else
            {
                rutaHR = Path.GetTempPath() + "HRACTUALIZACIONESTemp\\";
            }

            return rutaHR;
        }

        /// <summary>
        /// Reads the whole delimited file into memory as one string array per record, in file
        /// order. Parse errors are not caught here.
        /// </summary>
        public static List<string[]> ObtenerArchivoVersiones(string rutaArchivo, string delimitador)
        {
            var parser = new List<string[]>();
            using (var reader = new TextFieldParser(rutaArchivo))
            {
                reader.TextFieldType = FieldType.Delimited;
                reader.SetDelimiters(delimitador);

                while (!reader.EndOfData)
                {
                    var nuevaFila = reader.ReadFields();

                    parser.Add(nuevaFila);
                }
            }

            return parser;
        }

        /// <summary>
        /// Cuts the buffer to the length the API reports. It gives an empty string when nothing is
        /// copied, and values longer than the 256-character buffer come back truncated.
        /// </summary>
        public static string GetString(string Section, string Key, string Default, string strFilename)
        {
            string sRet = null;
            int ret;
            StringBuilder sb = new StringBuilder(256);
            ret = GetPrivateProfileString(Section, Key, Default, sb, sb.Capacity, strFilename);
            if (ret > 0)
            {
                sRet = Strings.Left(sb.ToString(), ret);
            }
            else
            {
                sRet = "";
            }

            return sRet;
        }

        /// <summary>
        /// Names are upper-cased by FormatArchivosLocal, so the VSHOST filter matches regardless of
        /// the file's casing.
        /// </summary>
        public static List<ArchivoLocal> ObtenerHRArchivosExe(string carpeta, string nombreArchivo,
            bool incluyeRutaInstalacion = true, string extensionArchivo = "exe")
        {
            var listadoArchivos = FormatArchivosLocal(ObtieneArchivosLocal(carpeta, nombreArchivo,
                incluyeRutaInstalacion, extensionArchivo));
            listadoArchivos.RemoveAll(o => o.NombreProducto.Contains("VSHOST"));
            listadoArchivos.RemoveAll(o => o.NombreProducto.Contains("setup"));
            return listadoArchivos;
        }

        /// <summary>
        /// NombreProducto is the upper-cased name without .EXE, so app.exe becomes APP, while
        /// NombreTecnico keeps the name as found. Version data is read for every file, so each path
        /// must still exist.
        /// </summary>
        public static List<ArchivoLocal> FormatArchivosLocal(List<FileInfo> fileInfoList)
        {
            var arrLocal = new List<ArchivoLocal>();
            foreach (var fileInfo in fileInfoList)
            {
                var versionInfo = FileVersionInfo.GetVersionInfo(fileInfo.FullName);
                arrLocal.Add(new ArchivoLocal
                {
                    NombreProducto = fileInfo.Name.ToUpper().Replace(".EXE", string.Empty),
                    NombreTecnico = fileInfo.Name,
                    FechaModificacion = fileInfo.LastWriteTime.ToString(),
                    Ubicacion = fileInfo.DirectoryName,
                    Tamanio = fileInfo.Length,
                    Version = versionInfo.FileVersion,
                    VersionHomologada = FormatearVersion(versionInfo)
                });
            }

            return arrLocal;
        }

        public static string FormatearVersion(FileVersionInfo versionInfo)
        {
            try
            {
                var versionfinal = versionInfo.FileMajorPart < 2000 ? versionInfo.FileMajorPart.ToString() + "." : "";

                versionfinal += (versionInfo.FileMinorPart > 0) ? versionInfo.FileMinorPart.ToString() : "0";

                versionfinal += (versionInfo.FileBuildPart > 0) ? "." + versionInfo.FileBuildPart.ToString() : "";

                versionfinal += (versionInfo.FilePrivatePart > 0)
                    ? "." + versionInfo.FilePrivatePart.ToString()
                    : versionfinal.Contains(".")
                        ? ""
                        : ".0";

                return versionfinal;
            }
            catch (Exception e)
            {
                return versionInfo.FileVersion;
            }
        }

        /// <summary>
        /// Searches recursively and prefixes RutaInstalacionHR when incluyeRutaInstalacion is true.
        /// Without a name the pattern is *.exe, whatever extensionArchivo says. With a name it is
        /// name*.extension, so App also matches AppTool.exe. A missing folder or an error gives an
        /// empty or partial list.
        /// </summary>
        public static List<FileInfo> ObtieneArchivosLocal(string rutaCarpetaHR, string nombreArchivo = null,
            bool incluyeRutaInstalacion = true, string extensionArchivo = "exe")
        {
            var aListFiles = new List<FileInfo>();
            var rutStr = (incluyeRutaInstalacion ? RutaInstalacionHR + rutaCarpetaHR : rutaCarpetaHR);
            try
            {
                if (Directory.Exists(rutStr))
                {
                    var fileList = (string.IsNullOrEmpty(nombreArchivo))
                        ? Directory.GetFiles(rutStr, "*.exe", System.IO.SearchOption.AllDirectories)
                        : Directory.GetFiles(rutStr, nombreArchivo + "*." + extensionArchivo,
                            System.IO.SearchOption.AllDirectories);

                    foreach (var file in fileList)
                    {
                        aListFiles.Add(new FileInfo(file));
                    }
                }
            }
            catch (Exception e)
            {
            }

            return aListFiles;
        }

        //Orden de versiones por CompareVersionStrings (la mas nueva queda al final)
        public static readonly IComparer<string> ComparadorVersiones = Comparer<string>.Create(CompareVersionStrings);

        /// <summary>
        /// Returns -1, 0 or 1. Leading zeros of the whole string are trimmed and case is ignored,
        /// so 01.2 equals 1.2. Dot-separated segments are compared in order: numerically when both
        /// parse as int, so 1.10 &gt; 1.9, and by ordinal text otherwise. When all shared segments
        /// match, more segments wins, so 1.2 &lt; 1.2.0.
        /// </summary>
        public static int CompareVersionStrings(string v1, string v2)
        {
            int _icomp = -1000;

            v1 = v1.TrimStart('0').ToLower();
            v2 = v2.TrimStart('0').ToLower();

            if (v1 == v2)
            {
                return 0;
            }

            string[] split1 = v1.Split('.');
            string[] split2 = v2.Split('.');

            for (int i = 0; i < split1.Length; i++)
            {
                if (split2.Length < i + 1)
                {
                    break;
                }

                _icomp = int.TryParse(split1[i], out int parte1) && int.TryParse(split2[i], out int parte2)
                    ? parte1.CompareTo(parte2)
                    : String.Compare(split1[i], split2[i], StringComparison.Ordinal);
                if (_icomp != 0)
                {
                    break;
                }
            }

            if (_icomp == 0)
            {
                if (split1.Length > split2.Length)
                {
                    _icomp = 1;
                }
                else
                {
                    if (split2.Length > split1.Length)
                    {
                        _icomp = -1;
                    }
                }
            }


            // CompareTo and String.Compare may return any magnitude, so the result is folded to -1
            // or 1.
            if (_icomp != 0 && _icomp != -1000)
            {
                return _icomp < 0 ? -1 : 1;
            }

            return _icomp;
        }

        /// <summary>
        /// Tries GetToken up to three times and sleeps 3 seconds after each failure, up to about 9
        /// seconds in all. The result goes into the static token field, and the method returns true
        /// as soon as one attempt yields a token.
        /// </summary>
        public static bool ObtenerToken()
        {
            var tokBool = false;
            var iIntentos = 1;

            while (iIntentos <= 3)
            {
                // This sets the process-wide callback used by later ServicePointManager HTTPS
                // requests. It accepts only certificates with no policy errors.
                ServicePointManager.ServerCertificateValidationCallback =
                    delegate(
                        object s,
                        X509Certificate certificate,
                        X509Chain chain,
                        SslPolicyErrors errors)
                    {
                        return errors == SslPolicyErrors.None;
                    };

                token = GetToken();

                if (token == null)
                {
                    Thread.Sleep(3000);
                    iIntentos++;
                    continue;
                }

                tokBool = true;

                break;
            }

            return tokBool;
        }

        /// <summary>
        /// Takes the session value from the Set-Cookie header: the text between the first = and the
        /// next ;, so sid=abc; path=/ yields abc. Any failure returns null, including a missing
        /// header, which leaves Split with a null target, or a non-success status, which WebClient
        /// throws.
        /// </summary>
        public static string GetToken()
        {
            try
            {
                Dictionary<string, string> obj = new Dictionary<string, string>();
                obj.Add("emlUsr", EmlUsuarioToken);
                obj.Add("uidUsr", PwdUsuarioToken);

                using WebClient http = new WebClient();

                http.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                http.UploadString(UrlToken, JsonSerializer.Serialize(obj));
                string responseHeaders = http.ResponseHeaders["Set-Cookie"];
                var sCook = responseHeaders.Split(new[] {"="}, StringSplitOptions.None);
                return (sCook[1].Split(new[] {";"}, StringSplitOptions.None))[0];
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates carpetaDestino if needed, extracts into it, and returns true only on full
        /// success. An IOException sets stillRunning to true; ExtractToDirectory also throws one
        /// when a target file already exists. Any other failure leaves stillRunning false, and
        /// files extracted before a failure stay on disk.
        /// </summary>
        public static bool DescomprimirArchivo(string archivoRuta, string carpetaDestino, out bool stillRunning)
        {
            var ok = false;
            stillRunning = false;
            try
            {
                if (!Directory.Exists(carpetaDestino))
                {
                    Directory.CreateDirectory(carpetaDestino);
                }


                using (ZipArchive archivo = ZipFile.OpenRead(archivoRuta))
                {
                    archivo.ExtractToDirectory(carpetaDestino);
                }

                stillRunning = false;
                ok = true;
            }
            catch (IOException)
            {
                stillRunning = true;
            }
            catch (Exception)
            {
                stillRunning = false;
            }

            return ok;
        }

        /// <summary>
        /// Copies files and overwrites existing ones, recursing into subfolders when asked. By
        /// default it skips files whose extension is exactly .bat, compared case-sensitively. A
        /// failure here returns false and keeps the copies already made.
        /// </summary>
        public static bool CopiarArchivos(string carpetaOrigen, string carpetaDestino, bool copiarSubdirectorios,
            bool excluirArchivosBat = true)
        {
            try
            {
                var dir = new DirectoryInfo(carpetaOrigen);
                var dirs = dir.GetDirectories();

                if (!Directory.Exists(carpetaDestino))
                {
                    Directory.CreateDirectory(carpetaDestino);
                }

                foreach (var file in dir.GetFiles())
                {
                    if (excluirArchivosBat)
                    {
                        if (file.Extension == ".bat")
                            continue;
                    }

                    string destinoArchivo = Path.Combine(carpetaDestino, file.Name);
                    file.CopyTo(destinoArchivo, true);
                }


                if (copiarSubdirectorios)
                {
                    foreach (DirectoryInfo subDir in dirs)
                    {
                        string destinoCarpeta = Path.Combine(carpetaDestino, subDir.Name);
                        CopiarArchivos(subDir.FullName, destinoCarpeta, copiarSubdirectorios, excluirArchivosBat);
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        /// <summary>
        /// When any process with that name runs, it runs taskkill /F /T to end it along with its
        /// child processes. It then always waits 5 seconds and returns true only if none remain.
        /// Quotes are stripped so the name stays a single quoted argument.
        /// </summary>
        public static bool CierraAppExterna(string ejecutableNombre)
        {
            try
            {
                var iprocs =
                    ObtenerProcesos(ejecutableNombre.Replace(".exe", ""));

                if (iprocs.Length > 0)
                {
                    Process.Start("taskkill.exe", "/F /IM \"" + ejecutableNombre.Replace("\"", "") + "\" /T");
                }

                Thread.Sleep(5000);

                var ret = (ObtenerProcesos(ejecutableNombre.Replace(".exe", "")).Length == 0);

                return ret;
            }
            catch (Exception err)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes name*.zip files found recursively in carpetaDestino, used as given without the
        /// install prefix. It then deletes the folder carpetaDestino + nombreArchivo. The two
        /// strings are joined directly, so C:\Upd\ and Pkg give C:\Upd\Pkg.
        /// </summary>
        public static bool BorrarArchivos(string carpetaDestino, string nombreArchivo)
        {
            try
            {
                var files = ObtieneArchivosLocal(carpetaDestino, nombreArchivo, false, "zip");

                foreach (var file in files)
                {
                    File.Delete(file.FullName);
                }

                var carpetaTmp = carpetaDestino + nombreArchivo;

                if (Directory.Exists(carpetaTmp))
                {
                    Directory.Delete(carpetaTmp, true);
                }


                return true;
            }
            catch (Exception excExc)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the folder with all its contents. It returns false on any failure, including a
        /// missing folder.
        /// </summary>
        public static bool BorrarCarpeta(string carpeta)
        {
            try
            {
                Directory.Delete(carpeta, true);

                return true;
            }
            catch (Exception excExc)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts the program with the runas verb on Windows major version 6 or later. The working
        /// folder is RutaInstalacionHRActualizaciones, which must already be set. Any start failure
        /// is swallowed, so the caller gets no feedback.
        /// </summary>
        public static void AbrirAppExterna(string rutaArchivo)
        {
            try
            {
                using (Process pAppExt = new Process())
                {
                    if (Environment.OSVersion.Version.Major >= 6)
                    {
                        pAppExt.StartInfo.Verb = "runas";
                    }

                    pAppExt.StartInfo.FileName = Path.GetFullPath(rutaArchivo);
                    pAppExt.StartInfo.WorkingDirectory = Path.GetFullPath(RutaInstalacionHRActualizaciones + "\\");
                    pAppExt.Start();
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Fits the image into the target size, keeping its aspect ratio and centering it on white.
        /// For a portrait source, the target sides are swapped first. For example, 400x100 into
        /// 200x200 scales by 0.5 to 200x50 at y = 75. The input image is disposed, and the returned
        /// 24-bit bitmap belongs to the caller.
        /// </summary>
        public static Image resizeImage(int newWidth, int newHeight, Image currentImage)
        {
            Image imgPhoto = currentImage;
            int sourceWidth = imgPhoto.Width;
            int sourceHeight = imgPhoto.Height;


            if (sourceWidth < sourceHeight)
            {
                int buff = newWidth;
                newWidth = newHeight;
                newHeight = buff;
            }

            int sourceX = 0, sourceY = 0, destX = 0, destY = 0;
            float nPercent = 0, nPercentW = 0, nPercentH = 0;

            nPercentW = ((float) newWidth / (float) sourceWidth);
            nPercentH = ((float) newHeight / (float) sourceHeight);
            if (nPercentH < nPercentW)
            {
                nPercent = nPercentH;
                destX = System.Convert.ToInt16((newWidth -
                                                (sourceWidth * nPercent)) / 2);
            }
            else
            {
                nPercent = nPercentW;
                destY = System.Convert.ToInt16((newHeight -
                                                (sourceHeight * nPercent)) / 2);
            }

            int destWidth = (int) (sourceWidth * nPercent);
            int destHeight = (int) (sourceHeight * nPercent);

            Bitmap bmPhoto = new Bitmap(newWidth, newHeight,
                PixelFormat.Format24bppRgb);
            bmPhoto.SetResolution(imgPhoto.HorizontalResolution,
                imgPhoto.VerticalResolution);

            Graphics grPhoto = Graphics.FromImage(bmPhoto);
            grPhoto.Clear(Color.White);
            grPhoto.InterpolationMode =
                InterpolationMode.HighQualityBicubic;

            grPhoto.DrawImage(imgPhoto,
                new Rectangle(destX, destY, destWidth, destHeight),
                new Rectangle(sourceX, sourceY, sourceWidth, sourceHeight),
                GraphicsUnit.Pixel);

            grPhoto.Dispose();
            imgPhoto.Dispose();
            return bmPhoto;
        }
        
        /// <summary>
        /// When RutaInstalacionHR exists, it saves a Startup-folder shortcut so the tool runs at
        /// logon. Every HR in that path becomes HRACT, so C:\App\HR\ targets
        /// C:\App\HRACT\TOOL\HRActualizacionesTool.exe. Failures are ignored.
        /// </summary>
        public static void EstableceArchivoInicioAutomatico()
        {
            WshShell wsh = new WshShell();

            try
            {
                if (Directory.Exists(RutaInstalacionHR))
                {
                    IWshShortcut shortcut =
                        (IWshShortcut) wsh.CreateShortcut(
                            Environment.GetFolderPath(Environment.SpecialFolder.Startup) +
                            @"\HRActualizacionesUpgradeTool.lnk");
                  
                      var rutaTool = RutaInstalacionHR;
                    shortcut.TargetPath = rutaTool.Replace("HR",
                                              "HRACT") + "TOOL\\HRActualizacionesTool.exe";
                    
                    shortcut.WorkingDirectory = rutaTool.Replace("HR",
                                                    "HRACT") + "TOOL\\";
                    shortcut.Save();
                }
            }
            catch (Exception ex)
            {
            }
        }

        public static bool ExisteArchivoInicioAutomatico()
        {
            return File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Startup) +
                               @"\HRActualizacionesUpgradeTool.lnk");
        }
        
        
        /// <summary>
        /// With 10 steps, a fade in sets opacity 0.1, 0.2 and so on up to 1.0, and a fade out sets
        /// 1.0 down to 0.1. The fade runs synchronously with no delay between steps. NumberOfSteps
        /// must be above zero.
        /// </summary>
        public static void FadeForm(Form f, byte NumberOfSteps, bool fadeIn)
        {
            // This function requires 2 inputs, the form to fade and the quickness in which to do it.
            // The form, of course, is the Form you're working with.
            // The second input is the number of steps from transparent (or opaque) to opaque (or transparent)
            
            float stepValue = (float) (100f / NumberOfSteps);
         
            float progress;
            if (fadeIn == false)

                progress = 100;

            else
            {
                // A fade in starts one step up, using integer division before scaling, so 3 steps
                // start at 0.33.
                var pro2 =  (100 / NumberOfSteps) * 0.01;
                pro2 = Math.Round(double.Parse(pro2.ToString()), 3);
                progress = float.Parse(pro2.ToString());

            }
            
            if (fadeIn)
            {
                // we are fading IN, so make the opacity 0, display the form and then increment
                // the progress until the opacity reaches 100

                f.Opacity = 0;
                f.Visible = true;

                for (byte i = 0; i < NumberOfSteps; i++)
                {
                    f.Opacity = progress;
                    f.Refresh();
                    progress += stepValue / 100;
                }
            }
            else
            {
                // we are fading OUT, so get the form visible, then lower the progress until
                // the opacity reaches 0
                f.Visible = true;

                for (byte i = 0; i < NumberOfSteps; i++)
                {
                    f.Opacity = progress / 100;
                    f.Refresh();
                    progress -= stepValue;
                }
            }
        }

    }
    
}
