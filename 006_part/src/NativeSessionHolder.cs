using System.Runtime.CompilerServices;

public class NativeSessionHolder : NativeHandleBase
{
	protected unsafe NativeSession* Session2;

	/// <summary>
	/// The session pointer is kept as passed, with no null check and no copy.
	/// </summary>
	public unsafe NativeSessionHolder(NativeSession* session)
	{
		Session2 = session;
	}

	public unsafe NativeSession* GetSession()
	{
		return Session2;
	}

	[SpecialName]
	public unsafe NativeSession* Session()
	{
		return GetSession();
	}
}
