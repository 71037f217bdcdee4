/*
 * A handler receiving one float value and returning nothing.
 */
namespace App.Jobs
{
	public delegate void FloatDelegate(float value);
}
