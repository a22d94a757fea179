/*
 * Names four phases, Init through ThreadStop, with implicit values zero to three.
 */
namespace TelnoFen.Infrastructure.SingletonManagerCore
{
	public enum SingletonPhase
	{
		Init, 
		DataLoaded, 
		LogicLoaded, 
		ThreadStop
	}
}
