/*
 * Base class for the rule sub-pages that PageMode stacks. Each must raise property changes and
 * implement Init, Check, Commit, Cancel, IsEdit and Save, which PageMode calls to refresh,
 * validate, save and leave the shown page.
 */
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using System.ComponentModel;
using System.Windows.Controls;

using CommonWT = com.garvilin.WeatherTyping.Resources.CommonWT;

namespace com.garvilin.WeatherTyping.view
{
    public abstract class PageRuleDetail : Page, INotifyPropertyChanged
    {
        abstract public event PropertyChangedEventHandler PropertyChanged;
        abstract public void Init();
        abstract public bool Check();
        abstract public bool Commit();
        abstract public bool Cancel();
        abstract public bool IsEdit();
        abstract public void Save(bool commit);
    }
}
