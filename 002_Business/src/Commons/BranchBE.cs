using System.Collections;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Data.DAO.Commons;
using Data.VO.Commons;

namespace Business.Commons
{
    /// <summary>Business rules for branches and the company (the branch of type Company).</summary>
    public class BranchBE
    {
        private readonly BranchDAO dao = new BranchDAO();

        /// <summary>Branches (type Branch) whose code or name contains the text.</summary>
        public async Task<IList<BranchVO>> GetBranchBy(string searchText)
        {
            return await dao.GetBy(searchText, BranchVO.Types.Branch);
        }

        /// <summary>The branches with these codes, holding only Id and Code; an empty list asks nothing.</summary>
        public async Task<IList<BranchVO>> GetBranchListBy(IList<string> branchCodeList)
        {
            if (branchCodeList == null || branchCodeList.Count == 0)
                return new List<BranchVO>();
            IList rows = await dao.GetBranchListBy(branchCodeList);
            return rows.Cast<object[]>().Select(row => new BranchVO { Id = (Guid)row[0], Code = (string)row[1] }).ToList();
        }

        public async Task<BranchVO> GetById(Guid id) => await dao.GetBy(id);

        /// <summary>Branches of every type whose code, names or number contain the text (all when empty), holding Id, Code and names.</summary>
        public async Task<IList<BranchVO>> GetByAll(string str)
        {
            IList rows = await dao.GetByAll(str);
            return rows.Cast<object[]>().Select(row => new BranchVO { Id = (Guid)row[0], Code = (string)row[1], LocalName = (string)row[2], EnglishName = (string)row[3] }).ToList();
        }

        /// <summary>An unsaved branch with the next number, coded by that number.</summary>
        public async Task<BranchVO> GetNew()
        {
            var branch = new BranchVO { Number = await dao.getLastNumber() };
            branch.Code = branch.Number.ToString();
            return branch;
        }

        /// <summary>Saves the branch: its code must be free and only one branch may be the company; a new branch takes the next number.</summary>
        public async Task<string> Persist(BranchVO branch)
        {
            var sameCode = await dao.GetBranchByCode(branch.Code);
            if (sameCode != null && sameCode.Id != branch.Id)
                throw new BEException(branch.Code, BEException.MessageNumber.CodeExist);
            if (branch.Type == BranchVO.Types.Company && await dao.checkCompanyNumbers(branch))
                throw new BEException(branch.Name, BEException.MessageNumber.OnlyOneIsDefault);
            if (branch.Id == Guid.Empty)
                branch.Number = await dao.getLastNumber();
            return await dao.PersistAsync(branch);
        }

        public async Task<string> Delete(Guid id) => await dao.DeleteAsync(await dao.GetBy(id));

        /// <summary>Stores the company (the branch of type Company), named after its type, when there is none yet.</summary>
        public async Task CreateMainBranch()
        {
            if ((await dao.GetBy(string.Empty, BranchVO.Types.Company)).Count > 0)
                return;
            var company = await GetNew();
            company.Type = BranchVO.Types.Company;
            company.LocalName = company.EnglishName = company.Type.GetDescriptionResource();
            await Persist(company);
        }

        /// <summary>
        /// Registers the branch with the Saudi tax authority: a new key and certificate request are
        /// sent with the branch's one-time password to the compliance service under its ZatcaLink,
        /// and the certificate, token and secret it answers are set on the branch (saved by the
        /// caller). Answers the authority's message, or the error it gives.
        /// </summary>
        public string ZatcaRegister(ref BranchVO branch)
        {
            if (string.IsNullOrEmpty(branch.ZatcaLink) || string.IsNullOrEmpty(branch.Otp))
                throw new BEException(string.IsNullOrEmpty(branch.Otp) ? nameof(branch.Otp) : nameof(branch.ZatcaLink), BEException.MessageNumber.FieldIsRequired);
            using var key = ECDsa.Create(ECCurve.CreateFromFriendlyName("secp256k1"));
            var subject = new X500DistinguishedName($"CN={branch.EnglishName ?? branch.Code}, O={branch.EnglishName ?? branch.Code}, OU={branch.Code}, C=SA, SERIALNUMBER={branch.VatRegNo}");
            var csr = new CertificateRequest(subject, key, HashAlgorithmName.SHA256).CreateSigningRequestPem();
            var request = new HttpRequestMessage(HttpMethod.Post, branch.ZatcaLink.TrimEnd('/') + "/compliance")
            {
                Content = new StringContent(JsonSerializer.Serialize(new { csr = Convert.ToBase64String(Encoding.UTF8.GetBytes(csr)) }), Encoding.UTF8, "application/json")
            };
            request.Headers.Add("OTP", branch.Otp);
            request.Headers.Add("Accept-Version", "V2");
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            try
            {
                using var response = Http.Send(request);
                var body = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                if (!response.IsSuccessStatusCode)
                    return $"{(int)response.StatusCode} {body}";
                var answer = JsonDocument.Parse(body).RootElement;
                branch.BinarySecurityToken = answer.GetProperty("binarySecurityToken").GetString();
                branch.Secret = answer.GetProperty("secret").GetString();
                branch.CertificateContent = Encoding.UTF8.GetString(Convert.FromBase64String(branch.BinarySecurityToken));
                branch.PrivateKey = Convert.ToBase64String(key.ExportECPrivateKey());
                return answer.TryGetProperty("dispositionMessage", out var message) ? message.GetString() : body;
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException or KeyNotFoundException or FormatException)
            {
                return ex.Message;
            }
        }

        private static readonly HttpClient Http = new();
    }
}
