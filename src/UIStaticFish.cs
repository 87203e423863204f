/*
 * Builds a static image of a fish from body and fin type numbers. Init creates an empty root under
 * this object and instantiates the body image there. It then passes the fin and tail prefabs, plus
 * a fin frame chosen by the body and fin name prefixes, to the body's FishBody component to
 * assemble.
 */
using UnityEngine;

public class UIStaticFish : MonoBehaviour
{
	private int m_bodyType;

	private int m_finType;

	private GameObject m_fishRoot;

	public void Init(int bodyType, int finType)
	{
		m_bodyType = bodyType;
		m_finType = finType;
		InitImp();
	}

	private void InitImp()
	{
		m_fishRoot = new GameObject();
		m_fishRoot.transform.SetParent(base.transform);
		m_fishRoot.transform.localPosition = Vector3.zero;
		InitAppearance();
	}

	public void SetFishRootParent(GameObject parent)
	{
		// Needs Init first. Moves the root's first child into parent and puts parent under the
		// root, inserting it between them without changing local offsets.
		m_fishRoot.transform.GetChild(0).transform.SetParent(parent.transform, worldPositionStays: false);
		parent.transform.SetParent(m_fishRoot.transform, worldPositionStays: false);
	}

	private void InitAppearance()
	{
		int bodyTypeIndex = m_bodyType;
		int finTypeIndex = m_finType;
		ModifyPartsIfMagic(ref bodyTypeIndex, ref finTypeIndex);
		GameObject body = Object.Instantiate(FishPrefabs.Instance.GetBody(bodyTypeIndex, 0, FishPrefabs.PrefabType.Image));
		body.transform.SetParent(m_fishRoot.transform, worldPositionStays: false);
		body.transform.localPosition = Vector3.zero;
		body.transform.localScale = Vector3.one;
		GameObject t_fin = FishPrefabs.Instance.GetTopFin(finTypeIndex, 0, FishPrefabs.PrefabType.Image);
		GameObject b_fin = FishPrefabs.Instance.GetBottomFin(finTypeIndex, 0, FishPrefabs.PrefabType.Image);
		GameObject s_fin = FishPrefabs.Instance.GetSideFin(finTypeIndex, 0, FishPrefabs.PrefabType.Image);
		GameObject tail = FishPrefabs.Instance.GetTail(bodyTypeIndex, 0, FishPrefabs.PrefabType.Image);
		string bodyName = body.name.Split('_')[0];
		// With no top fin, the body's prefix is used as the fin name; for a body named A_B, the
		// prefix is A.
		string finName = ((t_fin != null) ? t_fin.name.Split('_')[0] : bodyName);
		FishEditorFinFrame finFrame = FishPrefabs.Instance.GetFinFrame(bodyName, finName, 0);
		FishBody fishBody = body.GetComponent<FishBody>();
		fishBody.SetFins(t_fin, b_fin, s_fin, tail, finFrame, FishPrefabs.PrefabType.Image);
	}

	private static void ModifyPartsIfMagic(ref int bodyType, ref int finType)
	{
		// Body 7 with fin 13 is redirected to part index 900 for both the body and the fins.
		if (bodyType == 7 && finType == 13)
		{
			bodyType = 900;
			finType = 900;
		}
	}
}
