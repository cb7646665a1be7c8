/*
 * 挂在render上用来与其他层交互的脚本。
 */
using UnityEngine;

/// <summary>
/// RequireComponent keeps at least one Renderer on the object, and ExecuteInEditMode lets Awake run
/// in the editor as well.
/// </summary>
[RequireComponent(typeof(UnityEngine.Renderer))]
[ExecuteInEditMode]
public class SortingLayer : MonoBehaviour
{
	/*
	 * 用来标记渲染层次的变量。
	 * */
	[SortingLayerAttribute][SerializeField]
	string layerName = "Default";
	[SerializeField]
	int orderInLayer;
	
	Renderer _renderer;
	
	/*
	 * 初始化渲染层次。
	 * */
	void Awake()
	{
		// Assigning through the properties, not the fields, is what pushes the serialized values
		// onto the renderers at startup.
		LayerName = layerName;
		OrderInLayer = orderInLayer;
	}
	
	/*
	 * 当在Inspector窗口改变了变量，则事实修改渲染层次。
	 * */
	void OnValidate()
	{
		LayerName = layerName;
		OrderInLayer = orderInLayer;
	}
	
	/*
	 * 代码中用来设置渲染层次名的属性。
	 * 调用此属性时将改变其他组件中的层次，而不仅仅改变本脚本变量。
	 * */
	public string LayerName
	{
		get
		{
			return layerName;
		}
		set
		{
			layerName = value;
			// GetComponents gathers every Renderer on this GameObject only, not on its children,
			// so all of them share one layer and one order.
			Renderer[] rs = GetComponents<Renderer>();
			foreach (Renderer r in rs)
			{
				r.sortingLayerName = layerName;
			}
		}
	}
	
	/*
	 * 代码中用来设置渲染层次优先级的属性。
	 * 调用此属性时将改变其他组件中的优先级，而不仅仅改变本脚本变量。
	 * */
	public int OrderInLayer
	{
		get
		{
			return orderInLayer;
		}
		set
		{
			orderInLayer = value;
			Renderer[] rs = GetComponents<Renderer>();
			foreach (Renderer r in rs)
			{
				r.sortingOrder = orderInLayer;
			}
		}
	}
}

/*
 * 方便标记sortingLayerName变量的临时属性类。
 * */
class SortingLayerAttribute : PropertyAttribute {}
