using UnityEngine;
/// <summary>
/// 此类基类
/// </summary>
class FamilyJoinBase : MonoBehaviour
{
     //根面板
   public dfControl RootPanel;
   //该UIPanel
   public  dfControl MainPanel;
   //tab面板内容
    public dfControl ContextPanel;
    //按钮
    public dfButton Tab;

    //tap面板的内容标签
    public static readonly string ContextPreStr = "ContextPanel_"; //ContextPanel_x
    //按钮的标签
    public static readonly string TabPreStr = "Button_"; //ButtonX

    //状态索引
    public int index;
    
    /// <summary>
    /// 初始化
    /// </summary>
    protected void Init()
    {
        FindControls();
    }

    public void Refresh()
    {
        
    }

    // Find UI Controls.
    private void FindControls()
    {
        // Tabs are numbered from 1, so index 0 finds "Button_1".
        Tab = MainPanel.Find(CommonUtil.Strcat("{0}{1}",TabPreStr,index+1)) as dfButton;
    }
}
