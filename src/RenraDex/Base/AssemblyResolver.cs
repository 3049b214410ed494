/*
 * Resolves assemblies the runtime can't find. It first returns an already loaded assembly with the
 * same short name; failing that, it loads one from a manifest resource of this assembly. Register
 * hooks OnAssemblyResolve into the current AppDomain. Results are cached by full name in
 * resolvedAssemblies. When loading the bytes in memory fails, they are written to a file under the
 * temp folder and loaded from there. All of this work runs under a lock on the cache.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace RenraDex.Base
{
	internal class AssemblyResolver
	{
		internal static void Register()
		{
			// The flag makes the handler attach only once, even though the static constructor and
			// Main both call Register.
			if (!AssemblyResolver.registered)
			{
				AssemblyResolver.registered = true;
				AppDomain currentDomain = AppDomain.CurrentDomain;
				currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolver.OnAssemblyResolve);
			}
		}

		private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			lock (AssemblyResolver.resolvedAssemblies)
			{
				string fullName = args.Name.Trim();
				object cached = AssemblyResolver.resolvedAssemblies[fullName];
				if (cached == null)
				{
					try
					{
						string shortName = AssemblyResolver.GetShortName(fullName);
						foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
						{
							if (loaded.GetName().Name.ToUpper() == shortName.ToUpper())
							{
								return loaded;
							}
						}
					}
					catch
					{
					}
				}
				// A cached hit skips the scan above and returns here.
				if (cached != null)
				{
					return (Assembly)cached;
				}
				try
				{
					RSACryptoServiceProvider.UseMachineKeyStore = true;
					string assemblyName = AssemblyResolver.GetShortName(fullName);
					byte[] nameBytes = Encoding.Unicode.GetBytes(assemblyName);
					// The resource name joins a stored prefix with the Base64 of the transformed
					// UTF-16 bytes of the short name.
					string resourceName = ObfuscatorRuntime.HiddenStrings.Get(249142) + Convert.ToBase64String(ObfuscatorRuntime.HiddenStrings.TransformResourceName(nameBytes));
					Stream resource = typeof(AssemblyResolver).Assembly.GetManifestResourceStream(resourceName);
					// If no resource matches, control falls through to return null, and the
					// runtime then reports the load as failed.
					if (resource != null)
					{
						try
						{
							ObfuscatorRuntime.HiddenStrings.ResourceReader reader = new ObfuscatorRuntime.HiddenStrings.ResourceReader(resource);
							// The reader is rewound to the start and then read into a buffer sized
							// to the resource stream's length.
							reader.BaseStream().Position = 0L;
							byte[] assemblyBytes = new byte[resource.Length];
							reader.Read(assemblyBytes, 0, assemblyBytes.Length);
							reader.Close();
							bool loadFailed = false;
							Assembly assembly = null;
							try
							{
								assembly = Assembly.Load(assemblyBytes);
							}
							catch (FileLoadException)
							{
								loadFailed = true;
							}
							catch (BadImageFormatException)
							{
								loadFailed = true;
							}
							// If Assembly.Load throws FileLoadException or
							// BadImageFormatException, the bytes are written to a file and loaded
							// from disk instead; any other exception falls to the catch below.
							if (loadFailed)
							{
								string directory = Path.Combine(Path.GetTempPath(), resourceName);
								string filePath = Path.Combine(directory, assemblyName + ObfuscatorRuntime.HiddenStrings.Get(249174));
								// The file is rewritten if it is missing or was not written
								// earlier in this process. A file left by another run is therefore
								// replaced, because writtenFiles starts empty in each process.
								if (!File.Exists(filePath) || !AssemblyResolver.writtenFiles.ContainsKey(filePath))
								{
									try
									{
										AssemblyResolver.writtenFiles[filePath] = null;
										if (!Directory.Exists(Path.GetDirectoryName(filePath)))
										{
											Directory.CreateDirectory(Path.GetDirectoryName(filePath));
										}
										FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
										fileStream.Write(assemblyBytes, 0, assemblyBytes.Length);
										fileStream.Close();
									}
									catch (Exception)
									{
									}
								}
								// LoadFile runs even if the write threw. If no usable file exists,
								// its exception is caught below and null is returned.
								assembly = Assembly.LoadFile(filePath);
								// Hashtable.Add throws on a duplicate key. This stays sound
								// because Add is reached only when the cache lookup under the same
								// lock found nothing.
								AssemblyResolver.resolvedAssemblies.Add(fullName, assembly);
							}
							else
							{
								AssemblyResolver.resolvedAssemblies.Add(fullName, assembly);
							}
							return assembly;
						}
						catch (Exception)
						{
						}
					}
				}
				catch (Exception)
				{
				}
				return null;
			}
		}

		private static string GetShortName(string name)
		{
			string shortName = name.Trim();
			int commaIndex = shortName.IndexOf(',');
			if (commaIndex >= 0)
			{
				shortName = shortName.Substring(0, commaIndex);
			}
			return shortName;
		}

		/// <summary>
		/// Maps trimmed full assembly names to loaded assemblies, and returns null for names not
		/// yet seen, which the lookup relies on.
		/// </summary>
		private static Hashtable resolvedAssemblies = new Hashtable();

		/// <summary>
		/// Paths written during this process; only the keys are used, and every value is null.
		/// </summary>
		private static Hashtable writtenFiles = new Hashtable();

		private static bool registered = false;
	}
}
