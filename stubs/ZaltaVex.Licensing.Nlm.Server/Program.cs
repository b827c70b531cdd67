// Runs the stand-in network licence server (see NlmStandInServer) until Enter is pressed: mono ZaltaVex.Licensing.Nlm.Server.exe [port]
using System;
using System.Xml;

namespace ZaltaVex.Licensing.Nlm.Server {
	internal static class Program {
		private static void Main(string[] args) {
			int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
			using (NlmStandInServer server = new NlmStandInServer(port)) {
				Console.WriteLine("NLM stand-in listening on 127.0.0.1:{0}; it refuses every licence. Certificate:", port);
				using (XmlWriter writer = XmlWriter.Create(Console.Out, new XmlWriterSettings { OmitXmlDeclaration = true })) {
					server.Certificate.WriteToXml(writer, true);
				}
				Console.WriteLine();
				Console.ReadLine();
			}
		}
	}
}
