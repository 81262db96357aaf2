/*
 * Names two log file formats with the explicit integer values 0 and 1.
 */
namespace Minonex.WebServices
{
	public enum enumFTPLogType
	{
		W3CExtendedLogFileFormat = 0,
		MicrosoftIISLogFileFormat = 1
	}
}
