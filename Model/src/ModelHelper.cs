using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

using Domain;
using Presenter;

namespace Model
{
    /// <summary>
    /// Locator of the model singletons: each model's constructor registers itself here, so the
    /// models reach one another without holding references. Also the settings, dialog and install
    /// ports that the models share.
    /// </summary>
    public static class ModelHelper
    {
        public static IMainModel MainModel { get; set; }
        public static IMainMenuModel MainMenuModel { get; set; }
        public static IFormattedDataModel FormattedDataModel { get; set; }
        public static IFileToolModel FileToolModel { get; set; }
        public static IClientConnectionModel ClientConnectionModel { get; set; }
        public static IPrintOptionsModel PrintOptionsModel { get; set; }
        public static IPlaybackModel PlaybackModel { get; set; }
        public static IWaveDetailsModel WaveDetailsModel { get; set; }

        /// <summary>
        /// Settings share one store with TdrProperties, which the presenters use directly, so a
        /// value set through either is read back through the other. Null when the name is not set.
        /// </summary>
        public static string GetProperty(string propName)
        {
            return TdrProperties.GetProperty(propName);
        }

        public static void SetProperty(string propName, string propValue)
        {
            TdrProperties.SetProperty(propName, propValue);
        }

        public static void DisplayInfoDialog(string text, string caption)
        {
            if (MainModel != null)
            {
                MainModel.DisplayInfoDialog(text, caption);
            }
        }

        public static void DisplayErrorDialog(string text, string caption)
        {
            if (MainModel != null)
            {
                MainModel.DisplayErrorDialog(text, caption);
            }
        }

        /// <summary>
        /// Marks the XSLT 2.0 engine as installed and in use; its installer does not ship here,
        /// the engine's stand-in is part of the build.
        /// </summary>
        public static void InstallAltova()
        {
            TdrProperties.AltovaXmlInstalled = true;
            TdrProperties.UseAltovaXml = true;
            SetProperty("UseAltovaXml", "True");
        }

        /// <summary>
        /// Adds the root certificate shipped beside the program to the user's trusted roots.
        /// </summary>
        public static void InstallRalberenRootCertificate()
        {
            string certificateFile = Path.Combine(TdrProperties.ApplicationExecutablePath ?? Environment.CurrentDirectory, "RALBERENRoot.cer");
            try
            {
                X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.Add(new X509Certificate2(certificateFile));
                store.Close();
                DisplayInfoDialog("The RALBEREN root certificate was installed.", "Certificate Installed");
            }
            catch (Exception ex)
            {
                DisplayErrorDialog(String.Format("The RALBEREN root certificate {0} could not be installed: {1}", certificateFile, ex.Message), "Certificate Not Installed");
            }
        }
    }
}
