/*
 * Runs in edit mode too. It mirrors stored test ids and a backup into inspector fields and writes
 * them back on SaveID. importData loads a JSON save from Resources/Test into the local game-data
 * store.
 */
using UnityEngine;
using ralderix;
using StorageGameData = IdleDefense.RFirebaseStorage.StorageGameData;

namespace IdleDefense
{
	[ExecuteInEditMode]
	public class TestFirebaseDatabase : MonoBehaviour 
	{
        public string toUserId;
        public string toUserName;
        public string currenUserId;
        public BaseCompareData compareData;

		public string fileName;

		void Start () 
		{
            toUserId = FreeData.testUserId;
            toUserName = FreeData.testUsername;
            currenUserId = FreeData.lastUserId;
            compareData = JsonUtility.FromJson<BaseCompareData>(FreeData.lastBackUp);
		}

        public void SaveID()
        {
            FreeData.testUserId = toUserId;
            FreeData.testUsername = toUserName;
            FreeData.lastUserId = currenUserId;
            FreeData.lastBackUp = JsonUtility.ToJson(compareData);
            FreeSaver.instance.save();
            Debug.Log("last user id: " + GPlayManager.userId + ", new user id:" + FreeData.testUserId);
        }

		public void importData() {

			RGame.newInstance();
			Lang.load(ParserUtils.getTextContent("Data/lang", true));

			OneKeyDataSaver scoreSaver = OneKeyDataSaver.create("gD", PrefFileData.create());
			GameData gameData = GameData.newInstance("g0", scoreSaver);

			// If no TextAsset exists at Test/fileName, Resources.Load returns null and
			// content.text throws before any data is cleared.
			TextAsset content = Resources.Load<TextAsset>("Test/" + fileName);
			StorageGameData firebaseGameData = JsonUtility.FromJson<StorageGameData>(content.text);

			// Existing saved data is cleared first and then replaced by the file's gameData text.
			// lastUserId then records the file name.
			scoreSaver.clearData();
			scoreSaver.saveTextContent(firebaseGameData.gameData);

			FreeData.lastUserId = fileName;

			Debug.Log(content.text);
		}
	}
}
