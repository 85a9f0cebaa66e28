/*
 * Holds one process-wide bridge, chosen by platform, that carries messages between game code and
 * native code through numbered components. initInstance creates the platform subclass, whose
 * constructor runs initListener to set up native messaging. getComponent builds each component on
 * first use and caches it by id. Outgoing calls go from a component to the abstract send, and
 * incoming ones arrive at onNativeMessage, which looks up the component and hands it the command.
 */
using System;
using System.Collections.Generic;

using NativeComm.components;
using NativeComm.core;


using NativeComm.util;

namespace NativeComm
{
	public abstract class NComm : NCommInterface
	{
		public enum Platform
		{
			iOS,
			Android,
			OSX,
			WSA,
			ThirdParty,
			Other
		}

		// component types

		public const int COMP_GAME_LIB = 1;
		public const int COMP_STORE = 2;
		public const int COMP_SOCIAL = 3;
		public const int COMP_MISC = 4;
		public const int COMP_ADS = 5;
		public const int COMP_CUST = 6;
		public const int COMP_NETWORK = 7;

		private static NComm instance;
		
		private BaseCore baseCore;
		private CoreNativeBehaviour bh;

		private Dictionary<int, BaseComp> loadedComponents;

		/// <summary>
		/// Later calls are ignored, even with a different platform, so the first platform chosen
		/// stays for the whole run.
		/// </summary>
		public static void initInstance(Platform p)
		{
			if (instance != null)
				return;

			switch (p)
			{
				case Platform.iOS:
					instance = new iOS();
					break;
				case Platform.Android:
					instance = new Android();
					break;
				case Platform.OSX:
					instance = new OSX();
					break;
				case Platform.WSA:
					instance = new WSA();
					break;
				case Platform.ThirdParty:
					instance = new ThirdParty();
					break;
				case Platform.Other:
					instance = new Other();
					break;
				default:
					throw new Exception("Unimplemented platform");
			}
			
        }

		public BaseComp getComponent(int comp, BaseCore bCore)
		{
			// The core is kept for onNativeMessage, which has none of its own. Until this has been
			// called, an incoming message for COMP_CUST fails and is dropped.
			baseCore = bCore;

			BaseComp c;
			if (loadedComponents.TryGetValue(comp, out c))
				return c;

			switch (comp)
			{
				case COMP_GAME_LIB:
					c = new GameLib(comp, this);
					break;
				case COMP_STORE:
					c = new Store(comp, this);
					break;
				case COMP_SOCIAL:
					c = new Social(comp, this);
					break;
				case COMP_MISC:
					c = new Misc(comp, this);
					break;
				case COMP_ADS:
					c = new Ads(comp, this);
					break;
				case COMP_CUST:
					c = getCustomComponent(comp, bCore);
					break;
				case COMP_NETWORK:
					c = new Network(comp, this);
					break;
				default:
					throw new Exception("Unknown component: " + comp);
			}

			loadedComponents.Add(comp, c);
			return c;
		}

		private BaseComp getCustomComponent(int comp, BaseCore bCore)
		{
			BaseComp c = bCore.getCustomComponent(comp, this);
			if (c == null)
				throw new Exception("Custom component not defined");

			return c;
		}

		public static NComm getInstance()
		{
			return instance;
		}

		protected NComm()
		{
			// The cache has to exist before initListener, which runs inside this base constructor
			// before any subclass constructor body.
			loadedComponents = new Dictionary<int, BaseComp>();

			initListener();
		}

		protected CoreNativeBehaviour initNativeCoreBehaviourListener()
		{
			if (bh == null)
				bh = CoreNativeBehaviour.getInstance(this);
			return bh;
		}

		public virtual void onNativeMessage(int component, int command, int reqId, int arg1, int arg2,
			Dictionary<string, object> data)
		{
			// Any exception, such as an unknown component id or a failing handler, is swallowed,
			// so a bad native message is silently dropped.
			try
			{
				BaseComp comp = getComponent(component, baseCore);
				comp.handleCommand(command, reqId, arg1, arg2, data);
			}
			catch (Exception)
			{
				return;
			}
		}

		public virtual void onUpdate()
		{
		}

		protected abstract void initListener();
		public abstract void send(int component, int command, int reqId, int arg1, int arg2,
			Dictionary<string, object> data);
	}
}
