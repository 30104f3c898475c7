// Stand-in for the Flash Player ActiveX control (AxShockwaveFlashObjects.AxShockwaveFlash),
// which cannot be had here. It is a plain control, so WM_XML can create it and add it to a form.
namespace AxShockwaveFlashObjects
{
    public class AxShockwaveFlash : System.Windows.Forms.Control
    {
    }
}
