using System;
using mscoree;
using System.Runtime.InteropServices;

namespace dotNETSpy.Helper
{
	/////////////////////////////////////////////////////////////////////////////
	//
	// Helper class to enumerate appdomains in a process
	/////////////////////////////////////////////////////////////////////////////
	internal class DomainEnumerator
	{
		public DomainEnumerator()
		{
		}

		// NOTE - Callback returns 1 to stop enumeration
		public delegate int AppDomainHandler(object sender, EventArgs e);
		/// <summary>
		/// Handlers must return 1 to stop enumeration; any other value continues.
		/// </summary>
		public event AppDomainHandler AppDomainFound;

		public void Enumerate()
		{
			AppDomain currDomain = AppDomain.CurrentDomain;
	
			try
			{
				// The current domain is offered first and skipped later by reference comparison,
				// so it is never visited twice.
				if(AppDomainFound(currDomain,new EventArgs()) == 1)
					return;
			}
			catch(Exception e)
			{
				Trace.Print("DomainEnumerator::Enumerate():Exception occurred : " + e.Message);
			}

			CorRuntimeHost host = new CorRuntimeHost();
			IntPtr domEnum = IntPtr.Zero;

			host.EnumDomains(out domEnum);

			object dom = null;
			while(true)
			{
				host.NextDomain(domEnum,out dom);
				if(dom == null)
					break;

				AppDomain appDom = dom as AppDomain;
				// The current domain is skipped here because it was already tried before the host
				// enumeration.
				if(appDom != currDomain)
				{
					// Release this and move on to next..!
					dom = null;
					try
					
					{				
						if(AppDomainFound(appDom,new EventArgs()) == 1)
							break;					
					}							
					catch(Exception e)
					{				
						Trace.Print("DomainEnumerator::Enumerate():Exception occurred : " + e.Message);
					}					
				}
			}
			// Enumeration is closed and a COM host released even when a handler stopped the loop
			// with break.
			host.CloseEnum(domEnum);

			if(Marshal.IsComObject(host))
				Marshal.ReleaseComObject(host);
			host = null;
		}
	}

}
