/*
 * Contract for filling a Config from text supplied by a TextReader.
 */
using System.IO;

namespace com.garvilin.Common.Util {
	public interface IConfigReader {

		void Read(Config config, TextReader reader);
	}
}
