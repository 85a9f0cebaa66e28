namespace NativeComm.components
{
	/// <summary>
	/// The network component; the core hands it out and nothing in this build sends through it.
	/// </summary>
	public class Network : BaseComp
	{
		public Network(int commId, NComm nComm) : base(commId, nComm)
		{
		}
	}
}
