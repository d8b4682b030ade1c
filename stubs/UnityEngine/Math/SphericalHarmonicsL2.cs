// Stand-in for the Unity engine: SphericalHarmonicsL2, third-order spherical harmonics lighting (9 coefficients per colour channel).
namespace UnityEngine.Rendering
{
	public struct SphericalHarmonicsL2
	{
		float[] m_Coefficients;

		// constant term that gives a colour from every direction: colour / Y00, Y00 = 0.2820948
		public void AddAmbientLight(Color color)
		{
			if (m_Coefficients == null) m_Coefficients = new float[27];
			m_Coefficients[0] += color.r / 0.2820948f;
			m_Coefficients[9] += color.g / 0.2820948f;
			m_Coefficients[18] += color.b / 0.2820948f;
		}
	}
}
