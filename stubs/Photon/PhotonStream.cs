// Stand-in for Photon PUN's PhotonStream: values written with SendNext are read back in the same order with ReceiveNext.
using System.Collections.Generic;

namespace Photon.Pun
{
    public class PhotonStream
    {
        readonly Queue<object> values = new Queue<object>();

        public bool IsWriting { get; set; }

        public void SendNext(object obj)
        {
            values.Enqueue(obj);
        }

        public object ReceiveNext()
        {
            return values.Dequeue();
        }
    }
}
