using System;
using Fenbeto.Econtent.Ecm.Library.Parameter.Helpers;
using Fenbeto.ExternalAuthentication.Library.Business;
using Fenbeto.ExternalAuthentication.Library.Entities;
using Xunit;

namespace Enterprise.Tests
{
    public class ExternalAuthenticationTests
    {
        [Fact]
        public void CreateToken_IsReadBackByUserExternalEntity_AndATamperedTokenIsRefused()
        {
            var domain = HelperTests.RunWithAppSettings(CreateAndReadTokens, "ExternalCryptographyKey", "chave-externa");

            Assert.Equal("7|ana.silva|Ana Silva|ana@example.com|c3a12|True", domain.GetData("read"));
            Assert.Equal("True", domain.GetData("expired"));
            Assert.Matches("^(Decrypt Error|Invalid Token Error)", (string)domain.GetData("tampered"));
            Assert.Matches("^(Decrypt Error|Invalid Token Error)", (string)domain.GetData("otherKey"));
            AppDomain.Unload(domain);
        }

        private static void CreateAndReadTokens()
        {
            var parameters = new ParameterHelper();
            var biz = new ExternalAuthenticationBiz(parameters);
            var expire = DateTime.Now.AddHours(1);
            var token = biz.CreateToken(7, "ana.silva", "Ana Silva", "ana@example.com", "c3a12", expire);

            var user = new UserExternalEntity(token, parameters);
            AppDomain.CurrentDomain.SetData("read", string.Join("|", user.Id, user.LogOn, user.DisplayLogOn, user.Mail, user.PermissionsToken,
                Math.Abs((user.ExpireDate - expire).TotalSeconds) < 1 && user.Token == token));

            var expired = new UserExternalEntity(biz.CreateToken(7, "ana.silva", "Ana Silva", "ana@example.com", null, DateTime.Now.AddMinutes(-5)), parameters);
            AppDomain.CurrentDomain.SetData("expired", (expired.ExpireDate < DateTime.Now && expired.PermissionsToken == "-1").ToString());

            var tampered = token.Substring(0, token.Length - 8) + (token.EndsWith("AAAAAAAA") ? "BBBBBBBB" : "AAAAAAAA");
            AppDomain.CurrentDomain.SetData("tampered", Refusal(() => new UserExternalEntity(tampered, parameters)));

            var otherKey = new ExternalAuthenticationBiz(new OtherKey()).CreateToken(7, "ana.silva", "Ana Silva", "ana@example.com", null, DateTime.Now.AddHours(1));
            AppDomain.CurrentDomain.SetData("otherKey", Refusal(() => new UserExternalEntity(otherKey, parameters)));
        }

        private static string Refusal(Action read)
        {
            try
            {
                read();
                return "accepted";
            }
            catch (ArgumentException e)
            {
                return e.Message;
            }
        }

        private class OtherKey : ParameterHelper, Fenbeto.Econtent.Ecm.Library.Parameter.Helpers.Interfaces.IParameterHelper
        {
            string Fenbeto.Econtent.Ecm.Library.Parameter.Helpers.Interfaces.IParameterHelper.ExternalCryptographyKey => "outra-chave";
        }
    }
}
