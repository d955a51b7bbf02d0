// Stand-in for the OpenHardwareMonitor library, which no registry here serves: only the type
// that Sierra2 names, so that its serializer type list builds.
namespace OpenHardwareMonitor.Hardware
{
	public interface IControl
	{
	}
}
