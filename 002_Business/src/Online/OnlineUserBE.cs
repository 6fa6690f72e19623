/*
 * Handles online account sign-in and the validation, saving and loading of online user records.
 * LogIn checks credentials against the stored encrypted password; both LogIn and LogInPublic end
 * by registering the user with OnlineUserSessionManager. Validation routes an owning entity to the
 * shared ValidateUserOnlineAsync, which also fills PasswordEncrypt, so Persist merges a record
 * only after that field has been set.
 */
using Data;
using Data.CommonMethods;
using Data.DAO.Online;
using Data.Validation;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.Online;

namespace Business.Online
{
	public class OnlineUserBE
	{
		/// <summary>
		/// DAO shared by the validation, saving and reading methods below.
		/// </summary>
		private OnlineUserDAO _dao = new OnlineUserDAO();
		public async Task<OnlineUserVO> LogIn(string username, string password)
		{
			// Blank or whitespace-only credentials are rejected before any encryption or database
			// lookup.
			if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
			{
				throw new BEException("username or password", BEException.MessageNumber.FieldIsNull);
			}

			// The lookup receives the encrypted form of the password rather than the plain text.
			string encryptedPassword = DataEncryptor.EncryptString(password);
			var userOnline = await new OnlineUserDAO().GetOnlineUserBy(username, encryptedPassword);
			if (userOnline == null)
			{
				throw new Exception("Please confirm Username or Password");
			}
			// Runs only after the null check; a missing menu list is skipped by the
			// null-conditional call.
			userOnline.OnlineUserWebMenuList?.UnproxyList();
			// A found account whose log-in is disabled is still refused, with a permission message
			// rather than the credentials message.
			if (userOnline.EnableLogIn == CommonVO.ToggleOption.Disable)
			{
				throw new BEException("Contact Managemant", BEException.MessageNumber.UserHasNoPermission);
			}

			// The matching system user is resolved before the session is opened, so an exception
			// here leaves no session registered.
			var user = await new UserBE().OnlineUserLogIn(userOnline);
			OnlineUserSessionManager.LogIn(userOnline, user, AppBaseEntity.IsAutoTranslater, AppBaseEntity.Fraction);
			return userOnline;
		}

		public async Task<OnlineUserVO> LogInPublic(Guid? userId)
		{
			// The public session uses the session manager's fixed PublicKey as its id and is
			// always enabled.
			var userOnline = new OnlineUserVO
			{
				Id = OnlineUserSessionManager.PublicKey,
				EnableLogIn = CommonVO.ToggleOption.Enable
			};
			// Without a user id, UserBE resolves the user from the public online user; with one, a
			// bare UserVO carrying only that id is used.
			var user = userId == null ? await new UserBE().OnlineUserLogIn(userOnline) : new UserVO() { Id = userId.Value };
			OnlineUserSessionManager.LogIn(userOnline, user, AppBaseEntity.IsAutoTranslater, AppBaseEntity.Fraction);
			return userOnline;
		}

		public async Task Validation<T>(T entity) where T : AppBaseEntity
		{
			if (entity == null)
			{
				throw new ArgumentNullException(nameof(entity), "Entity cannot be null");
			}

			// Each supported owner type links its online user back to itself when that link is
			// empty, then validates it; an owner without an online user returns unchecked.
			switch (entity)
			{
				case CustomerSupplierVO customer:
					if (customer.TenantUser == null) return;
					if (customer.TenantUser.Tenant == null)
					{
						customer.TenantUser.Tenant = customer;
					}
					await ValidateUserOnlineAsync(customer.TenantUser);
					break;

				case RepresentativeVO represenative:
					if (represenative.LandlordUser == null) return;
					if (represenative.LandlordUser.Landlord == null)
					{
						represenative.LandlordUser.Landlord = represenative;
					}
					await ValidateUserOnlineAsync(represenative.LandlordUser);
					break;

				case UserVO userSystem:
					if (userSystem.OnlineUser == null) return;
					if (userSystem.OnlineUser.Management == null)
					{
						userSystem.OnlineUser.Management = userSystem;
					}
					await ValidateUserOnlineAsync(userSystem.OnlineUser);
					break;

				case EmployeeVO employee:
					if (employee.EmployeeUser == null) return;
					if (employee.EmployeeUser.Employee == null)
					{
						employee.EmployeeUser.Employee = employee;
					}
					await ValidateUserOnlineAsync(employee.EmployeeUser);
					break;

				// Any other entity type is refused, with the type name as the message field.
				default:
					throw new BEException(entity.GetType().ToString(), BEException.MessageNumber.FieldIsRequired);
			}
		}

		private async Task ValidateUserOnlineAsync(OnlineUserVO userOnline)
		{
			if (userOnline == null)
			{
				throw new BEException(nameof(userOnline), BEException.MessageNumber.FieldIsNull);
			}

			// Disabled accounts skip every check below, including the password encryption.
			if (userOnline.EnableLogIn == CommonVO.ToggleOption.Disable) return;

			if (string.IsNullOrWhiteSpace(userOnline.UserName))
			{
				throw new BEException(nameof(userOnline.UserName), BEException.MessageNumber.FieldIsNull);
			}

			// Name uniqueness is checked before the password, so a duplicate name is reported even
			// when the password is also missing.
			if (await _dao.IsUserNameIsExist(userOnline.UserName, userOnline.Id))
			{
				throw new BEException(userOnline.UserName, BEException.MessageNumber.NameIsExist);
			}

			if (string.IsNullOrWhiteSpace(userOnline.Password))
			{
				throw new BEException(nameof(userOnline.Password), BEException.MessageNumber.FieldIsNull);
			}

			// Sets PasswordEncrypt on the passed object as a side effect; Persist depends on this
			// before merging.
			userOnline.PasswordEncrypt = DataEncryptor.EncryptString(userOnline.Password);
			if (string.IsNullOrWhiteSpace(userOnline.PasswordEncrypt))
			{
				throw new BEException(nameof(userOnline.PasswordEncrypt), BEException.MessageNumber.FieldIsNull);
			}
		}

		public async Task<string> Persist(OnlineUserVO onlineUser)
		{
			await ValidateUserOnlineAsync(onlineUser);
			return await _dao.MergeAsync(onlineUser);
		}

		public async Task<IList<OnlineUserVO>> GetOnlineUserListBy()
		{
			var list = await _dao.GetOnlineUserListBy();
			// An empty list replaces a null result, so callers can iterate without a null check.
			return list ?? new List<OnlineUserVO>();
		}

		public async Task<OnlineUserVO> GetOnlineUserById(Guid id)
		{
			OnlineUserVO onlineUser = await _dao.GetById(id);
			// The plain password is filled in only when an encrypted one is stored.
			if (!string.IsNullOrEmpty(onlineUser.PasswordEncrypt))
			{
				onlineUser.Password = DataEncryptor.DecryptString(onlineUser.PasswordEncrypt);
			}
			// The menu list is replaced with the one loaded through WebMenuBE.
			onlineUser.OnlineUserWebMenuList = await new WebMenuBE().GetOnlineUserWebMenuList(onlineUser);
			return onlineUser;
		}

		public async Task<IList<OnlineUserWebMenuVO>> GetOnlineUserMenus(Guid onlineUserId)
		{
			var list = await _dao.GetUserWebMenus(onlineUserId);
			return list ?? new List<OnlineUserWebMenuVO>();
		}

		public void DecryptPassword(OnlineUserVO onlineUser)
		{
			// A null user is ignored; otherwise Password is overwritten with the decrypted
			// PasswordEncrypt, with no empty check.
			if (onlineUser == null)
				return;

			onlineUser.Password = DataEncryptor.DecryptString(onlineUser.PasswordEncrypt);
		}
	}
}
