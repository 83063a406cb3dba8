using System;
using FMOD;

namespace FMOD_MonoTouch
{
	/// <summary>
	/// Owns the one FMOD system shared by the tone player and the level meter, so both play and
	/// record through the same engine; it is created on first use and initialised only once.
	/// </summary>
	public class FMODSystemManager
	{
		private static readonly Lazy<FMODSystemManager> instance = new Lazy<FMODSystemManager>(() => new FMODSystemManager());

		private readonly object systemLock = new object();
		private FMOD.System system;
		private bool initialized = false;

		/// <summary>
		/// The single manager, created on first access; Lazy makes the creation thread-safe.
		/// </summary>
		public static FMODSystemManager Instance
		{
			get { return instance.Value; }
		}

		private FMODSystemManager ()
		{}

		/// <summary>
		/// Creates the FMOD system on the first call and returns that same system after; it is not
		/// usable for sounds until InitSystem has run.
		/// </summary>
		public FMOD.System GetFMODSystem()
		{
			lock (systemLock)
			{
				if (system == null)
				{
					FMOD.System created = null;
					RESULT result = Factory.System_Create(ref created);
					ERRCHECK(result);

					system = created;
				}

				return system;
			}
		}

		/// <summary>
		/// Initialises the shared system once; later calls do nothing, so the first caller's channel
		/// count and flags are the ones kept.
		/// </summary>
		public void InitSystem(int maxChannels, FMOD.INITFLAGS flags)
		{
			lock (systemLock)
			{
				if (initialized)
					return;

				RESULT result = GetFMODSystem().init(maxChannels, flags, IntPtr.Zero);
				ERRCHECK(result);

				initialized = true;
			}
		}

		private void ERRCHECK(RESULT result)
		{
			if (result != RESULT.OK)
				throw new Exception(string.Format("FMOD ERROR - {0}", FMOD.Error.String(result)));
		}
	}
}
