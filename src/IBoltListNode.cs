/// <summary>
/// Exposes prev, next and list references, each typed as object.
/// </summary>
public interface IBoltListNode
{
	object prev {get;set;}
	object next {get;set;}
	object list {get;set;}
}
