/*
 * Demonstrates a call across application domains. It builds a second AppDomain that shares this
 * domain's base folder and config file, creates a MarshalByRefType in it and calls it through a
 * proxy. It then unloads the domain and calls the proxy again to show that the call now fails with
 * AppDomainUnloadedException. MarshalByRefType logs the setup of the domain it runs in and the
 * name of the calling domain.
 */
using System;
using System.Threading;
using System.Reflection;
using System.Security.Policy;
using UnityEngine;

internal class Module1 {
   public Module1() {
      string name1 = Thread.GetDomain().FriendlyName;  //默认运行时的应用程序域就是当前应用程序。
      Debug.Log(name1);
      string name2 = System.Reflection.Assembly.GetExecutingAssembly().FullName;
      Debug.Log(name2);

      
      //程序集默认的访问文件夹
      AppDomainSetup domaininfo = new AppDomainSetup();
      // The base folder is where the new domain looks for assemblies, including the one that
      // CreateInstanceAndUnwrap loads by full name.
      domaininfo.ApplicationBase = Environment.CurrentDirectory;
      domaininfo.DisallowBindingRedirects = false;   //允许版本绑定重定向
      domaininfo.DisallowCodeDownload = true;        //不允许下载程序集
      domaininfo.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

      //创建应用程序域
      AppDomain ad2 = AppDomain.CreateDomain("AD #2", null, domaininfo);
         
      // 想新程序集中来创建一个对象的实例
      // 前提是如果提示反射找不到对象的话，
      //  1：检查应用程序是否指定正确，
      //  2：检查AppDomain.CreateInstanceAndUnwrap的第一个参数是否正确
       MarshalByRefType mt = (MarshalByRefType)ad2.CreateInstanceAndUnwrap(typeof(MarshalByRefType).Assembly.FullName,
         typeof(MarshalByRefType).FullName);

        // This call runs inside AD #2, so the domain name it logs differs from name1.
        mt.SomeMethod(name1);

      AppDomain.Unload(ad2);

      try {
         mt.SomeMethod(name1);      //再次调用，会报AppDomainUnloadedException异常
         Console.WriteLine("Sucessful call.");
      }
      catch (AppDomainUnloadedException) {
         Console.WriteLine("Failed call; this is expected.");
      }
   }
}

// 这个类，提供了给新程序集使用的方法，这个里面的方法是用做测试的
//例如打印出当前程序运行的应用程序名和程序集的信息
public class MarshalByRefType : MarshalByRefObject {
   public MarshalByRefType() {}

   /// <summary>
   /// Reads the setup of the domain the code runs in, which for an instance created through
   /// CreateInstanceAndUnwrap is AD #2, not the caller's domain.
   /// </summary>
   public void SomeMethod(String callingDomainName) {
      AppDomainSetup domaininfo = AppDomain.CurrentDomain.SetupInformation;
        Debug.Log(string.Format("AppName={0}, AppBase={1}, ConfigFile={2}",
         domaininfo.ApplicationName, domaininfo.ApplicationBase,
         domaininfo.ConfigurationFile));

      Debug.Log(string.Format("Calling from '{0}' to '{1}'.", callingDomainName,
         Thread.GetDomain().FriendlyName));
   }
}
