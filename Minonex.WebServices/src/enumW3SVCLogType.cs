/*
 * Three log file formats with explicit values 0 to 2; the first two mirror enumFTPLogType.
 */
namespace Minonex.WebServices
{
	public enum enumW3SVCLogType
	{
		W3CExtendedLogFileFormat = 0,
		MicrosoftIISLogFileFormat = 1,
		NCSALogFileFormat = 2
	}
}
