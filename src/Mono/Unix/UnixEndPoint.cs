using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Mono.Unix
{
   [Serializable]
   public class UnixEndPoint : EndPoint
   {
       private string filename;

       public UnixEndPoint(string filename)
       {
           if (filename == null)
               throw new ArgumentNullException("filename");

           if (filename == "")
               throw new ArgumentException("Cannot be empty.", "filename");

           this.filename = filename;
       }

       public string Filename
       {
           get { return filename; }
           set { filename = value; }
       }

       public override AddressFamily AddressFamily
       {
           get { return AddressFamily.Unix; }
       }

       public override EndPoint Create(SocketAddress socketAddress)
       {
           // should have a minimum size of 3 bytes with Path.Length >= 1
           // and at least a trailing 0

           // If size is 2, we have an "unnamed" UnixEndPoint.
           // This is typical for when we .Accept something, and the
           // return value from the native accept(2) doesn't fill out
           // a sockaddr_un.

           if (socketAddress.Size == 2)
               return new UnixEndPoint("a") { filename = "" };

           // Drops the 2 address-family bytes and ends at the first zero, or at the end when there
           // is none. "/tmp/s" arrives with Size 9, or padded to the full size, and yields 6 path bytes.
           int length = 0;
           while (length < socketAddress.Size - 2 && socketAddress[length + 2] != 0)
               length++;
           byte[] path = new byte[length];
           for (int i = 0; i < path.Length; i++)
               path[i] = socketAddress[i + 2];

           string name = Encoding.Default.GetString(path);
           return new UnixEndPoint(name);
       }

       /// <summary>
       /// Layout is 2 family bytes, then the path bytes, then a terminating zero. A 6-byte path
       /// gives Size 9.
       /// </summary>
       public override SocketAddress Serialize()
       {
           byte[] b = Encoding.Default.GetBytes(filename);

           // add 2 bytes for the address family
           // add 1 byte for the trailing 0
           SocketAddress ret = new SocketAddress(AddressFamily, 2 + b.Length + 1);

           for (int i = 0; i < b.Length; i++)
               ret[2 + i] = b[i];

           // trailing 0
           ret[2 + b.Length] = 0;

           return ret;
       }

       public override string ToString()
       {
           return filename;
       }

       public override int GetHashCode()
       {
           return filename.GetHashCode();
       }

       public override bool Equals(object o)
       {
           UnixEndPoint p = o as UnixEndPoint;
           if (p == null)
               return false;

           return p.filename == filename;
       }
   }
}
