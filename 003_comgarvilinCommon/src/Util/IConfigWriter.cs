/*
 * Contract for writing a Config out as text through a TextWriter.
 */
using System.IO;

namespace com.garvilin.Common.Util {
	public interface IConfigWriter {

		void Write(Config config, TextWriter writer);
	}
}
