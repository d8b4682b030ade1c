/*
 * Paint finishes with explicit, gapped values, such as pearl 4 and glass 20.
 */
namespace DB.Cars
{
	// index of Paint.shaderCach
	public enum MaterialShader
	{
		gloss = 0,
		polish = 1,
		mate = 2,
		pearl = 4,
		chamelion = 5,
		chrome = 6,
		glass = 20
	}
}
