/*
 * Maps the running platform and its version numbers to a display string fetched by numeric id from
 * ResourceStrings, and holds a tolerance value set once in the static constructor. GetOSVersion
 * checks Environment.OSVersion in order: platform first, then major version, then minor version.
 * Unmatched branches use id 362, and an exception thrown inside the try uses id 380. Every string
 * passes through LookupString, which forwards the id unchanged.
 */
using System;
using System.Runtime.CompilerServices;

namespace Common
{
    public class Consts
    {
        /// <summary>
        /// Set to 0.5 by the static constructor before the class is first used; as a public mutable
        /// static, a change here is seen by every later reader.
        /// </summary>
        public static double ToleranceOfSvg2Xaml;

		#region Functions
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetOSVersion()
		{
			string sEnvironment = string.Empty;

			try
			{
				// Example trace: Win32NT at version 6.1 takes the major-6 branch, then minor 1,
				// and returns the string for id 186.
				switch (Environment.OSVersion.Platform)
				{
					case PlatformID.Win32S:
						sEnvironment = (string)LookupString(0);
						break;
					case PlatformID.Win32Windows:
						// For Win32Windows only the minor number decides: 0, 10 and 90 each have
						// their own id, and any other minor falls to 362.
						switch (Environment.OSVersion.Version.Minor)
						{
							case 0:
								sEnvironment = (string)LookupString(18);
								break;
							case 10:
								sEnvironment = (string)LookupString(32);
								break;
							case 90:
								sEnvironment = (string)LookupString(46);
								break;
							default:
								sEnvironment = (string)LookupString(362);
								break;
						}
						break;
					case PlatformID.Win32NT:
						switch (Environment.OSVersion.Version.Major)
						{
							case 3:
								sEnvironment = (string)LookupString(60);
								break;
							case 4:
								sEnvironment = (string)LookupString(78);
								break;
							case 5:
								switch (Environment.OSVersion.Version.Minor)
								{
									case 0:
										sEnvironment = (string)LookupString(94);
										break;
									case 1:
										sEnvironment = (string)LookupString(112);
										break;
									case 2:
										sEnvironment = (string)LookupString(126);
										break;
									default:
										sEnvironment = (string)LookupString(362);
										break;
								}
								break;
							case 6:
								switch (Environment.OSVersion.Version.Minor)
								{
									case 0:
										sEnvironment = (string)LookupString(144);
										break;
									case 1:
										sEnvironment = (string)LookupString(186);
										break;
									case 2:
										sEnvironment = (string)LookupString(232);
										break;
									case 3:
										sEnvironment = (string)LookupString(272);
										break;
									default:
										sEnvironment = (string)LookupString(362);
										break;
								}
								break;
							// Major 10 has no minor check, so every 10.x version returns the id
							// 322 string.
							case 10:
								sEnvironment = (string)LookupString(322);
								break;
							default:
								sEnvironment = (string)LookupString(362);
								break;
						}
						break;
					case PlatformID.WinCE:
						sEnvironment = (string)LookupString(346);
						break;
					default:
						sEnvironment = (string)LookupString(362);
						break;
				}
			}
			catch (Exception)
			{
				// Replaces any exception from the version reads or lookups in the try with the id
				// 380 string; an exception from this lookup itself still propagates.
				sEnvironment = (string)LookupString(380);
			}
			return sEnvironment;
		}
        #endregion
        #region Initializer
		[MethodImpl(MethodImplOptions.NoInlining)]
		static Consts()
        {
			ToleranceOfSvg2Xaml = 0.5;
		}
		#endregion
		#region Redirect
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LookupString(int id)
		{
			return ResourceStrings.ResourceStrings.GetString(id);
		}
		#endregion
    }
}
