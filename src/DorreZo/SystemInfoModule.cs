/*
 * Builds a colored, multi-line text block about the host system (OS, Unity player, stats console
 * version, CPU, GPU, RAM, screen) in the inherited m_InfoOutput builder. Init allocates the
 * builder, sets m_UpdatedEveryFrames to false and calls UpdateInfo once. UpdateInfo clears the
 * builder, opens a colored line, then calls the Compute method for each enabled flag, and each of
 * those appends one newline-terminated line. At the end, the trailing newline is dropped and the
 * color tag is closed, or the output is emptied if nothing was added.
 */
using System.Reflection;
using System.IO;
using UnityEngine;
using BelmeZa.Extension;
using BelmeZa.Extension.Unity;
using System;
using System.Text;

namespace DorreZo
{
    public class SystemInfoModule : AbstractIglooStatsModule
    {
        /// <summary>
        /// Simple name of the assembly whose embedded resource "&lt;name&gt;.IglooVersion.txt"
        /// supplies the version string.
        /// </summary>
        const string ASSEMBLY_NAME = "DorreZo.UI";

        /// <summary>
        /// Each flag enables one line, and the lines appear in the fixed order of the checks in
        /// UpdateInfo.
        /// </summary>
        public bool m_OsInfo;
        public bool m_UnityPlayerInfo;
        public bool m_StatsConsoleVersion;
        public bool m_CpuInfo;
        public bool m_GpuName;
        public bool m_GpuVersion;
        public bool m_GpuSpec;
        public bool m_RamInfo;
        public bool m_ScreenInfo;

        public Color m_FontColor = Color.green;

        /// <summary>
        /// Cached version text, loaded on first use because only null or empty triggers a reload.
        /// </summary>
        string m_IglooVersionString;

        public override void Init()
        {
            m_InfoOutput = new StringBuilder(300);
            m_UpdatedEveryFrames = false;

            UpdateInfo();
        }


        public override void UpdateInfo()
        {
            // clear previous values
            m_InfoOutput.Length = 0;

            // row start
            m_InfoOutput.AppendFormat(COLORED_LINE_START, m_FontColor.ToColorTagExt());
            // Compared with the final length to tell whether any Compute method appended text.
            int rowStartPos = m_InfoOutput.Length; // remember row start (→check if colored line is needed)

            // OS
            if (m_OsInfo)
            {
                ComputeOsLine();
            }
            if (m_UnityPlayerInfo)
            {
                ComputeUnityPlayerLine();
            }
            if (m_StatsConsoleVersion)
            {
                ComputeStatsConsoleVersion();
            }
            if (m_CpuInfo)
            {
                ComputeCpuLine();
            }
            if (m_GpuName)
            {
                ComputeGpuNameLine();
            }
            if (m_GpuVersion)
            {
                ComputeGpuVersionLine();
            }
            if (m_GpuSpec)
            {
                ComputeGpuSpecLine();
            }
            if (m_RamInfo)
            {
                ComputeRamLine();
            }
            if (m_ScreenInfo)
            {
                ComputeScreenInfoLine();
            }


            // Example: if only m_RamInfo is set and systemMemorySize is 0, nothing is appended, so
            // the lengths match and the output is cleared instead of leaving an empty color tag.
            if (rowStartPos != m_InfoOutput.Length)
            {
                // remove last \n
                m_InfoOutput.Remove(m_InfoOutput.Length - 1, 1);
                // close color tag
                m_InfoOutput.Append(COLORED_LINE_END);
            }
            else
            {
                // we have nothing to show. Clear the output
                m_InfoOutput.Length = 0;
            }
        }

        void ComputeOsLine()
        {
            m_InfoOutput.Append("OS: ").Append(SystemInfo.operatingSystem).Append("\n");
        }

        void ComputeUnityPlayerLine()
        {
            m_InfoOutput.Append("UP: UnityPlayer ").Append(Application.platform).Append(" ").Append(Application.unityVersion).Append("\n");
        }

        void ComputeStatsConsoleVersion()
        {
            // The assembly scan runs once, and its result, including the "no version" fallback,
            // stays cached because it is non-empty.
            if (string.IsNullOrEmpty(m_IglooVersionString))
            {
                m_IglooVersionString = GetIglooVersionFromAssembly();
            }

            m_InfoOutput.Append("IG: stats console version ").Append(m_IglooVersionString).Append("\n");
        }

        void ComputeCpuLine()
        {
            m_InfoOutput.Append("CPU: ").Append(SystemInfo.processorType).Append(" [").Append(SystemInfo.processorCount).Append(" cores]\n");
        }

        void ComputeGpuNameLine()
        {
            m_InfoOutput.Append("GPU: ").Append(SystemInfo.graphicsDeviceName).Append("\n");
        }

        void ComputeGpuVersionLine()
        {
            m_InfoOutput.Append("GPU: ").Append(SystemInfo.graphicsDeviceVersion).Append(" [").Append(SystemInfo.graphicsDeviceType).Append("]\n");
        }

        void ComputeGpuSpecLine()
        {
            m_InfoOutput.Append("GPU: SM: ");
            int sm = SystemInfo.graphicsShaderLevel;
            // The shader level is read as two digits, so 45 prints "4.5", and any value outside
            // 10..99 prints "N/A".
            if (10 <= sm && sm <= 99)
            {
                m_InfoOutput.Append(sm / 10).Append('.').Append(sm % 10);
            }
            else
            {
                m_InfoOutput.Append("N/A");
            }

            m_InfoOutput.Append(", VRAM: ");
            int vram = SystemInfo.graphicsMemorySize;
            // A value of 0 or less prints "N/A" rather than a size.
            if (vram > 0)
            {
                m_InfoOutput.Append(vram).Append(" MB");
            }
            else
            {
                m_InfoOutput.Append("N/A");
            }

            m_InfoOutput.Append("\n");
        }

        void ComputeRamLine()
        {
            int ram = SystemInfo.systemMemorySize;
            // Unlike VRAM, a non-positive value drops the whole RAM line, which can leave
            // UpdateInfo with nothing to show.
            if (ram > 0)
            {
                m_InfoOutput.Append("RAM: ").Append(ram).Append(" MB").Append("\n");
            }
        }

        void ComputeScreenInfoLine()
        {
            // currentResolution gives the display mode, while Screen.width and Screen.height below
            // give the window size, so the two can differ.
            Resolution res = Screen.currentResolution;

            m_InfoOutput.Append("SCR: ").Append(res.width).Append("x").Append(res.height).Append("@").Append(res.refreshRate).Append("Hz");
            m_InfoOutput.Append(" [window size: ").Append(Screen.width).Append("x").Append(Screen.height);

            float dpi = Screen.dpi;
            // Unity reports 0 when the DPI is unknown, and in that case the DPI part is left out.
            if (dpi > 0)
            {
                m_InfoOutput.Append(", DPI: ").Append(dpi);
            }
            m_InfoOutput.Append("]\n");
        }



        /// <summary>
        /// Scans every loaded assembly for the matching simple name and returns the trimmed text of
        /// the first version resource found. If a matching assembly lacks the resource, the scan
        /// continues, and "no version" is returned when nothing is found.
        /// </summary>
        string GetIglooVersionFromAssembly()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (ASSEMBLY_NAME == assembly.GetName().Name)
                {
                    using (Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".IglooVersion.txt"))
                    {
                        if (stream != null)
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                // Trim removes surrounding whitespace, such as a trailing newline
                                // in the text file, which would otherwise break the
                                // one-line-per-entry layout.
                                return reader.ReadToEnd().Trim();
                            }
                        }
                    }
                }
            }
            return "no version";
        }
    }
}
