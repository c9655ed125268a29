namespace dotNETSpy.Helper
{
	using System;
	using System.Windows.Forms;
	using dotNETSpy.Proxy;

	/// <summary>
	/// Defines the constants used for recording/playback of controls.
	/// </summary>
	[Serializable()]
	enum ControlFinderConstants
	{
		/// <summary>
		/// The values start at 1, so 0 is not a valid member.
		/// </summary>
		FIND_CONTROL = 1, 
		FIND_CHILD,
		FIND_PARENT
	};

	/// <summary>
	/// Defines the operations that are performed accross AppDomains
	/// </summary>
	enum CrossDomainOperations
	{
		/// <summary>
		/// NONE is last, with value 6, not 0; a default-initialized field holds 0, which is not a
		/// defined operation.
		/// </summary>
		FIND_CONTROL = 1, 
		FIND_CONTROL_AND_CREATE_PROXY,
		FIND_CHILD,
		FIND_PARENT,
		INFEST_AND_SETUP_PROXY,
		NONE
	};

}
