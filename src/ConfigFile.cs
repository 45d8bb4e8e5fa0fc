/*
 * Reads an analytics environment setting from config.txt in the streaming assets folder and
 * exposes it through static members. The first access to Instance builds the singleton, and its
 * constructor parses the file, so AnalyticsEnvironment and IsFeedbackActive both trigger that
 * read. A missing file, or no usable entry, leaves the environment null.
 */
using UnityEngine;
using System.IO;

namespace Dorretix
{
    public class ConfigFile
    {
        static ConfigFile m_Instance;

        string m_Environment;
        public static string AnalyticsEnvironment => Instance.m_Environment;

        public static bool IsFeedbackActive()
        {
            return Instance.m_Environment != null;
        }

        public static ConfigFile Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new ConfigFile();

                return m_Instance;
            }
        }

        public ConfigFile()
        {
            ReadConfigFile();
        }

        void ReadConfigFile()
        {
            try
            {
                string path = Path.Combine(Application.streamingAssetsPath, "config.txt");

                if (File.Exists(path))
                {
                    string[] lines = File.ReadAllLines(path);
                    for (int i = 0; i < lines.Length; i++)
                    {
                        if (!lines[i].StartsWith("#"))
                        {
                            string[] keyValuePair = lines[i].Split("=", System.StringSplitOptions.None);
                            // Only lines with exactly one '=' count, and the key match ignores
                            // case and surrounding spaces, so " analyticsenvironment = Dev "
                            // yields Dev.
                            if (keyValuePair != null && keyValuePair.Length == 2 && string.Compare(keyValuePair[0].Trim(), "AnalyticsEnvironment", true) == 0)
                            {
                                string environment = keyValuePair[1].Trim();
                                // An empty value or Off, in any case, keeps the previous value,
                                // and a later valid line overwrites an earlier one.
                                if (environment.Length != 0 && string.Compare(environment, "Off", true) != 0)
                                {
                                    m_Environment = environment;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e);
            }
        }
    }
}
