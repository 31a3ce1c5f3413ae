/*
 * Declares an empty message type with no fields or serialization.
 */
namespace MyNetwork.ClientMessage
{
	internal class LoadDataFromServerMsg
	{

		public LoadDataFromServerMsg(){}
	}
}
