/*
 * Declares a dual COM interface, under a fixed GUID, with three int-returning calls that infest
 * existing windows or the process and disinfest again.
 */
namespace dotNETSpy
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security;

    [Guid("2BCDB085-4C21-4197-B77E-424B9D6F4C13")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [SuppressUnmanagedCodeSecurity]
    public interface IAppInfestor
    {
        int InfestExistingWindows();
        int InfestProcess();
        int DisInfest();
    }
}
