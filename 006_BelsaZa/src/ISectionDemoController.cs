/// <summary>
/// Demo hook signalled when a section loads, which also lists the section names.
/// </summary>
public interface ISectionDemoController
{
	void SectionLoaded();

	System.Collections.Generic.List<string> GetSectionNames();
}
