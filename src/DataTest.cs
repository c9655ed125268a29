/*
 * Holds one data-test entry: an id, a name, a description and a default flag. It is laid out
 * sequentially, with both strings marshaled as BSTRs for native or COM calls.
 */
using System;
using System.Runtime.InteropServices;


namespace dotNETSpy
{
	[Serializable()]
		[StructLayout(LayoutKind.Sequential , CharSet=CharSet.Auto)]
	public struct DataTest
	{
		public uint		Id;

		[MarshalAs(UnmanagedType.BStr)]
		public string  Name;

		[MarshalAs(UnmanagedType.BStr)]
		public string  Description; 

		public bool	bDefault;

		public DataTest(uint Id, string Name, string Description , bool bDefault)
		{
			this.Id = Id;
			this.Name = Name;
			this.Description = Description;
			this.bDefault = bDefault;
		}
		/// <summary>
		/// Builds a new zero-id, non-default entry on each read.
		/// </summary>
		public static DataTest Empty 
		{
			get
			{
				return new DataTest(0, "", "" , false);
			}
		}
	}
}
