namespace NORSALIO.ControlModel
{
    using System;
    using System.IO;

    /// <summary>
    /// The environment folder (Env/ beside the program) and the files in it.
    /// </summary>
    public static class EnvControlModel
    {
        private static string EnvPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Env");

        public static void LoadRoboPlusEnvironment()
        {
            Directory.CreateDirectory(EnvPath);
        }

        public static string GetEnviromentPath(string file)
        {
            return Path.Combine(EnvPath, file);
        }

        public static string GetWizardEnvFile()
        {
            return GetEnviromentPath("DynamixelWizard.ini");
        }
    }
}
