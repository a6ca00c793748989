using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Linq;

/// <summary>
/// Keeps reminder notifications described by a bundled XML list, schedules them with the Android
/// plugin and saves their ids so a later launch can cancel them.
/// </summary>
public static class LocalNotificationUtility  {
	
	public static List<NotificationData> ItemList{get;private set;}
	public static bool IsReady{get;private set;}
	public static List<MessageData> OutputMessageList{get;private set;}
	
	private static bool _isInit = false;
	
	private static bool _isDebug = false;
	
	public static bool IsDebug{
		set{
			_isDebug = value;}
		get{
			return _isDebug;}
		
	}
	
	private static bool _isActive = false;
	
	private static XmlDocument _xmlDoc; //The document to be saved
	private static XmlDocument _xmlDocFromApp; //The document which from Bundle, is the Master
	
	
	private static Dictionary<int, long> _notificationIdDictionary;
	
	/// <summary>
	/// Inits this instance, just the first time for init
	/// </summary>
	public static void Init(){
		// Runs once per process; later calls do nothing, so the list and the event hook are built
		// only the first time.
		if(!_isInit){
		IsReady = false;
		_isInit = true;
		Utils.LogWarning("LocalNotificationUtility.Init() Call");
		
		ItemList = new List<NotificationData>();
		_notificationIdDictionary = new Dictionary<int, long>();
		// Ids saved on the previous launch are read in here, before the clear below cancels them.
		ItemList = GetNotificationListFromXml();
			{
				OutputMessageList = new List<MessageData>();
				
				Utils.LogWarning("LocalNotificationUtility.Init() : EtceteraAndroid.initTTS() Call");
				EtceteraAndroid.initTTS();
				
				// Guards the event subscription so the handler is never added twice.
				if(!_isActive){
					EtceteraAndroidManager.notificationReceivedEvent += notificationReceivedEvent;
				}
				_isActive = true;
				
				//Clear all notification
				ClearAllNotification();
			}
		
		}
	}
	/// <summary>
	/// Clears all notification.
	/// </summary>
	public static void ClearAllNotification(){
		if(_isInit){
			Utils.LogWarning("LocalNotificationUtility.ClearAllNotification() Call");
			foreach(NotificationData item in ItemList){
				// An id of -1 marks an item that was never scheduled, so there is nothing to
				// cancel.
				if(item.Id != -1){
					Utils.LogWarning ("LocalNotificationUtility.ClearAllNotification() CancelId: " + item.Id);
					// The id is stored as a long but the plugin takes an int; a value outside the
					// int range makes Convert throw.
					int id = Convert.ToInt32(item.Id);
					EtceteraAndroid.cancelNotification(id);
				}
			}
		}
	}
	/// <summary>
	/// Starts the local notification.
	/// </summary>
	public static void StartLocalNotification(){
		if(_isInit){
			Utils.LogWarning("LocalNotificationUtility.StartLocalNotification() Call");
			//Start Os notification
			foreach(NotificationData item in ItemList){
				// A TimeCount of -1 turns the reminder off; it is neither scheduled nor given a
				// new id.
				if(item.TimeCount != -1){
					int id = Convert.ToInt32(item.Id);
					// In debug mode the delay is Index * 60 instead of TimeCount, so item 3 fires
					// after 180 units.
					if(!_isDebug){
						item.Id = EtceteraAndroid.scheduleNotification(item.TimeCount, item.Title, item.Content, string.Empty, string.Empty);
					}else{
						item.Id = EtceteraAndroid.scheduleNotification(item.Index * 60, item.Title, item.Content, string.Empty, string.Empty);	
					}
					Utils.LogWarning ("LocalNotificationUtility.StartLocalNotification() Id: " + item.Id);
				}
			}
			
			//Save to SD card
			SaveNotificationData();
		}
	}
	/// <summary>
	/// Sets the NotificationData of timeCount - the time to alert notification.
	/// </summary>
	/// <param name='index'>
	/// Index of data in Item list.
	/// </param>
	/// <param name='timeCount'>
	/// The set time value of assigned Item.
	/// </param>
	public static void SetTimeCount(int index, int timeCount){
		if(_isInit){
			Utils.LogWarning ("LocalNotificationUtility.SetTimeCount()  Index: " + index + " TimeCount: " + timeCount);
			// Looks items up by their Index field, not by list position; an unknown index is
			// ignored.
			NotificationData item = ItemList.FirstOrDefault(n => n.Index == index);
			
			if(item != null){
				item.TimeCount = timeCount;
			}
		}
	}
	/// <summary>
	/// Saves the notification data to sd card/ office path.
	/// </summary>
	public static void SaveNotificationData(){
		if(_isInit){
			Utils.LogWarning("LocalNotificationUtility.SaveNotificationData() Call");
			// Fills the new values into the bundle document and writes the whole file, so the
			// saved copy always has the bundle's items.
			_xmlDoc = SetNotificationListToXmlDoc(_xmlDoc);
			FileManager.SaveUserFile("LocalNotificationData.xml", _xmlDoc.InnerXml);
		}
	}
	/// <summary>
	/// Gets LocalNotificationData XML (From SD or Bundle) and Convert to NotificationData list.
	/// </summary>
	/// <returns>
	/// The from xml. (From SD or Bundle)
	/// </returns>
	public static List<NotificationData> GetNotificationListFromXml(){
		Utils.LogWarning("LocalNotificationUtility.GetNotificationListFromXml() Call");
		List<NotificationData> itemList = new List<NotificationData>();
		
		XmlDocument temp = new XmlDocument();
			{
				string text = FileManager.LoadUserFile("LocalNotificationData.xml");
				// An empty result means no saved copy yet, so the bundled file is read in its
				// place.
				if(text == string.Empty){
				Utils.LogWarning("LocalNotificationUtility.GetNotificationListFromXml() Read From Phone");
				temp = XML.LoadAppBundleXmlDocument("LocalNotificationData.xml");
				}else{
				Utils.LogWarning("LocalNotificationUtility.GetNotificationListFromXml() Read From SD Card");
				// Setting no resolver keeps the saved text from pulling in external entities or
				// DTDs.
				temp.XmlResolver = null;
				temp.LoadXml(text);
				}
			}
		//Load the data set from files(Bundle path, as the master)
		_xmlDocFromApp = XML.LoadAppBundleXmlDocument("LocalNotificationData.xml");
		//Get id
		GetLocalNotificationIdAndIndex(temp);
		//Convert to NotificationData list
		itemList = ConvertXmlToNotificationDataList(_xmlDocFromApp);
		//Pass Xml doc (From apps' bundle).
		_xmlDoc = _xmlDocFromApp;
		// Sorted by Index so scheduling and cancelling run in the file's order.
		return itemList.OrderBy(i => i.Index).ToList();
	}
	
	#region Utility methodS
		
		/// <summary>
		/// Expects the first child of the document to hold a NotificationList element; otherwise
		/// this throws.
		/// </summary>
		private static void GetLocalNotificationIdAndIndex(XmlDocument xmlDocFromLocalDevice){
			XmlNodeList notificationList = xmlDocFromLocalDevice.ChildNodes[0]["NotificationList"].ChildNodes;
			//Item
			foreach(XmlNode Item in notificationList){
				int tempIndex = Convert.ToInt32(Item["Index"].InnerText);
				long tempId = Convert.ToInt64(Item["Id"].InnerText);
				
				// A repeated Index keeps the last id read.
				if(!_notificationIdDictionary.ContainsKey(tempIndex)){
					_notificationIdDictionary.Add(tempIndex, tempId);
				}else{
					_notificationIdDictionary[tempIndex] = tempId;
				}
				Debug.LogWarning("LocalNotificationUtility.GetLocalNotificationIdAndIndex() Read data Index: " + tempIndex);
			}
		}
		/// <summary>
		/// Converts the xml to notification data list.
		/// </summary>
		/// <returns>
		/// The xml to notification data list.
		/// </returns>
		/// <param name='xmlDoc'>
		/// Xml document.
		/// </param>
		private static List<NotificationData> ConvertXmlToNotificationDataList(XmlDocument xmlDoc){
			List<NotificationData> itemList = new List<NotificationData>();
			//All NotificationXml
			XmlNodeList notificationList = xmlDoc.ChildNodes[0]["NotificationList"].ChildNodes;
			//Item
			foreach(XmlNode Item in notificationList){
				NotificationData tempData = new NotificationData();
				int tempIndex = 0;
				long tempId = 0;
					{
						tempIndex = Convert.ToInt32(Item["Index"].InnerText);
						tempId = Convert.ToInt64(Item["Id"].InnerText);
						// A saved id for the same Index replaces the bundle's default id.
						if(_notificationIdDictionary.ContainsKey(tempIndex)){
							tempId = _notificationIdDictionary[tempIndex];
						}
					}
					
				tempData.Title = Item["Title"].InnerText;
				string tempStr = Item["Content"].InnerText;
				//Utilized Tag in [] to location string table
				tempData.Content = XmlTaglocalization.GetLocalizationTextFromTag(tempStr);
				tempData.Id = tempId;
				tempData.Index = tempIndex;
				
			
				tempData.TimeCount = Convert.ToInt32(Item["TimeCount"].InnerText);
				Debug.LogWarning("LocalNotificationUtility.ConvertXmlToNotificationDataList() Read data: " + tempData.Id);
				itemList.Add(tempData);
			}
			
			return itemList;
		}
		/// <summary>
		/// Sets the NotificationData list to xml document.
		/// </summary>
		/// <returns>
		/// The NotificationData list to xml document.
		/// </returns>
		/// <param name='xmlDoc'>
		/// XmlDocument for update.
		/// </param>
		private static XmlDocument SetNotificationListToXmlDoc(XmlDocument xmlDoc){
			Debug.LogWarning("LocalNotificationUtility.SetNotificationListToXmlDoc() ");
			//All NotificationXml
			XmlNodeList notificationList = xmlDoc.ChildNodes[0]["NotificationList"].ChildNodes;
			//Item
			foreach(XmlNode item in notificationList){
				int tempIndex = Convert.ToInt32(item["Index"].InnerText);
				
				// Items with no match in ItemList keep the bundle's values.
				NotificationData tempData = ItemList.FirstOrDefault( n => n.Index == tempIndex);
				
				if(tempData != null){
					item["Title"].InnerText = tempData.Title;
					item["Id"].InnerText = tempData.Id.ToString();
					item["Index"].InnerText = tempData.Index.ToString();
					item["TimeCount"].InnerText = tempData.TimeCount.ToString();
				}
			}
			return xmlDoc;
		}

		#endregion
	#region Android & IOS call back
		private static void notificationReceivedEvent(string extraData){
			Utils.LogWarning("LocalNotificationUtility.notificationReceivedEvent() extraData: " + extraData);
		}
		#endregion
}
