/*
 * Loads the noise word set from noise.dat in the server install directory on the first call, then
 * returns the same cached set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using weldeRel.Install;
using weldeRel.Util;

namespace weldeRel.Data
{
    [DataContract(Name = "NoiseWords", Namespace = "ServerTasks")]
    public static class NoiseWords
    {
        static HashSet<string> list;

        public static HashSet<string> List()
        {
            if (list == null)
            {
                // The set is stored before reading, so if the file fails the error is logged and
                // the empty or partly filled set stays cached, and later calls never retry.
                list = new HashSet<string>();
                try
                {
					using (FileStream fs = new FileStream(Path.Combine(AldenoInstalls.Instance.Server.InstallDir, "noise.dat"), FileMode.Open))
					{
						using (StreamReader reader = new StreamReader(fs))
						{
							while (!reader.EndOfStream)
							{
								// Each trimmed line is split on whitespace, so one line may hold
								// several words, each kept once.
								string[] words = reader.ReadLine().Trim().Split();
								for (int i = 0; i < words.Length; ++i)
								{
									if (!list.Contains(words[i]))
										list.Add(words[i]);
								}
							}
						}
					}
                }
                catch
                {
                    DebugLogger.WriteLine("NoiseWords.cs", "Error reading from noise.dat file.");
                }
            }
            return list;
        }
    }
}
